/*
 * Navigation data for an airport: a center point, runways, and departure and arrival procedures,
 * with every position held as a GeoCode. The constructors create empty lists, so callers can add
 * items without null checks.
 */
namespace WCoreWS.Models;

public class CAirportNav
{
    public GeoCode Center { get; set; }
    public List<CRunway> Runways { get; set; }
    public List<CProcedure> Sids { get; set; }
    public List<CProcedure> Stars { get; set; }

    public CAirportNav()
    {
        Runways = new List<CRunway>();
        Sids = new List<CProcedure>();
        Stars = new List<CProcedure>();
    }
}

public class CRunway
{
    public string? Name { get; set; }
    public double Heading { get; set; }
    public double Length { get; set; }
    public GeoCode Start { get; set; }
    public GeoCode End { get; set; }
    /// <summary>
    /// ILSFreq and ILSHead are plain doubles, so they read zero when hasILS is false and nothing
    /// has set them.
    /// </summary>
    public bool hasILS { get; set; }
    public double ILSFreq { get; set; }
    public double ILSHead { get; set; }


}

public class CProcedure
{
    public string? Name { get; set; }
    public string? Runway { get; set; }
    public double? distance { get; set; }
    /// <summary>
    /// Ordered waypoints of the procedure, empty after construction.
    /// </summary>
    public List<GeoCode> Wpts { get; set; }

    public CProcedure()
    {
        Wpts = new List<GeoCode>();
    }
}
