/*
 * Answers to one survey: each entry gives a question id, the selected response values as integers
 * and a comment.
 */
namespace WCoreWS.Models;

public class CSurveyResponses
{
    public int SurveyId { get; set; }
    public List<CSurveyResponse> Responses { get; set; }
}

public class CSurveyResponse
{
    public int QuestionId { get; set; }
    public Int32[] Responses { get; set; }
    public string Comment { get; set; }
}
