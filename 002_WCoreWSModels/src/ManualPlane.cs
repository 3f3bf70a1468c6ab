/*
 * Aircraft entry tied to a simulator, with a title, a file path, an ICAO code and a creation time.
 */
namespace WCoreWS.Models;

public class ManualPlane
{
    public Simulator Sim { get; set; }
    public string Title { get; set; }
    public string Planepath { get; set; }
    public string Icao { get; set; }
    public DateTime Createdon { get; set; }
}
