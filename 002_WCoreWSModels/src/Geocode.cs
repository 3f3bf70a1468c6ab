/*
 * Named geographic point with latitude, longitude and altitude.
 */
namespace WCoreWS.Models;

public class GeoCode
{
    public string? Name { get; set; }
    public double Lat { get; set; }
    public double Lon { get; set; }
    public double Alt { get; set; }

    public GeoCode() { }

    /// <summary>
    /// Leaves Name null and Alt at zero.
    /// </summary>
    public GeoCode(double lat, double lon)
    {
        Lat = lat;
        Lon = lon;
    }

    /// <summary>
    /// Altitude defaults to zero when omitted.
    /// </summary>
    public GeoCode(string name, double lat, double lon, double altitude = 0)
    {
        this.Name = name;
        this.Lat = lat;
        this.Lon = lon;
        this.Alt = altitude;
    }
}
