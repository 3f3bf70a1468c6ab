/*
 * Flight summary: call sign, aircraft, and departure and arrival ICAO codes.
 */
namespace WCoreWS.Models;

public class PiloteFlight
{
    public string CallSign { get; set; }
    public string Plane { get; set; }
    public string FromIcao { get; set; }
    public string ToIcao { get; set; }

}
