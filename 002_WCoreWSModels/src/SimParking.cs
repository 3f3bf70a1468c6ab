/*
 * Describes one parking spot: ident, position, altitude, heading, radius and a Type string.
 */
namespace WCoreWS.Models;

public class SimParking
{
    public string Ident { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double Altitude { get; set; }
    public double Heading { get; set; }
    public double Radius { get; set; }
    public string Type { get; set; }
}
