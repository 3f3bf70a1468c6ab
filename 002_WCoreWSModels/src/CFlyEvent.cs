/*
 * Scheduled flight event between two airports, with a start date, a description and an optional
 * file kept as raw bytes with its name and type.
 */
namespace WCoreWS.Models;

public class CFlyEvent
{
    public int Id { get; set; }
    public string FlyType { get; set; }
    public char Category { get; set; }
    public string StartIcao { get; set; }
    public string EndIcao { get; set; }
    public DateTime StartDate { get; set; }
    public string Description { get; set; }
    public string DiscordId { get; set; }
    /// <summary>
    /// Whole attachment content held in memory.
    /// </summary>
    public byte[] AttachmentData { get; set; }
    public string AttachmentName { get; set; }
    public string AttachmentType { get; set; }
    public DateTime? Createdon { get; set; }
    public DateTime? Modifiedon { get; set; }
}
