/*
 * Aircraft record keyed by Id, with a nullable simulator number, an ICAO code, a title and
 * timestamps.
 */
namespace WCoreWS.Models;

public class Aiplane
{
    public int Id { get; set; }
    public int? Sim { get; set; }
    public string Icao { get; set; }
    public string Title { get; set; }
    public DateTime? Createdon { get; set; }
    public DateTime? Modifiedon { get; set; }
}
