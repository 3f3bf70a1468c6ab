/*
 * Survey question with its answer options, flags for multiple selection and comments, a comment
 * label and timestamps.
 */
namespace WCoreWS.Models;

public class Surveyquestion
{
    public int Id { get; set; }
    /// <summary>
    /// Surveyid is nullable, so a question can exist without a survey link.
    /// </summary>
    public int? Surveyid { get; set; }
    public string Question { get; set; }
    public string[] Responses { get; set; }
    public bool? Multiselect { get; set; }
    public bool? Allowcomment { get; set; }
    public DateTime? Createdon { get; set; }
    public DateTime? Modifiedon { get; set; }
    public string Commentlabel { get; set; }
}
