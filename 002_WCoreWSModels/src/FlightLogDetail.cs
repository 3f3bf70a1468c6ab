/*
 * Holds one sampled moment of a flight: the simulator and PC clocks, phase, position, heights,
 * heading, speeds, fuel and vertical speed.
 */
namespace WCoreWS.Models;


public class FlightLogDetail
{
    public DateTime FSTime { get; set; }
    /// <summary>
    /// FSTime and PCTime are stored separately, so the two clocks can disagree.
    /// </summary>
    public DateTime PCTime { get; set; }
    public FlightPhase Phase { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double Altitude { get; set; }
    public double Agl { get; set; }
    public double HeadingTrue { get; set; }
    public double Tas { get; set; }
    public double Gs { get; set; }
    public double Fuel { get; set; }
    public double Vs { get; set; }
}
