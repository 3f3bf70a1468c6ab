/*
 * Survey with an id, a title and its list of questions.
 */
namespace WCoreWS.Models;

public class CSurvey
{
    public int Id { get; set; }
    public string Title { get; set; }
    public List<Surveyquestion> Items { get; set; }
}
