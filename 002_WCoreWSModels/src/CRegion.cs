/*
 * Pairs an icao string with a region string, and either one may be null.
 */
namespace WCoreWS.Models;

public class CRegion
{
    public string? icao { get; set; }
    public string? region { get; set; }
}
