/*
 * Describes an airport as the simulator sees it: position, altitude, magnetic variation, runways
 * and parkings.
 */
namespace WCoreWS.Models;

public class SimAirport
{
    public string Icao { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double Altitude { get; set; }
    public double MagVar { get; set; }
    /// <summary>
    /// Neither list has an initialiser, so both stay null until assigned.
    /// </summary>
    public List<SimRunway> Runways { get; set; }
    public List<SimParking> Parkings { get; set; }
}
