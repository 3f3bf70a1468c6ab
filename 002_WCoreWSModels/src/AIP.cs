/*
 * Plain data holder pairing a simulator number, stored as a raw int, with an aircraft ICAO code
 * and title.
 */
namespace WCoreWS.Models;

public class AIP
{
    public int Sim { get; set; }
    public string Icao { get; set; }
    public string Title { get; set; }
}
