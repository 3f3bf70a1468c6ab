/*
 * Links an airport Icao and a VIPTitle to a FlotteId and a LastIcao.
 */
namespace WCoreWS.Models;

public class FreeVIP
{
    public string? Icao { get; set; }
    public string? VIPTitle { get; set; }
    public int FlotteId { get; set; }
    public string? LastIcao { get; set; }
}
