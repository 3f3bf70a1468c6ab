/*
 * Bundles a flight header with a list of sampled Records and a list of Events. Both constructors
 * start the lists empty, so they are not null right after construction.
 */
namespace WCoreWS.Models;


public class FlightLog
{
    public FlightLogHeader Header { get; set; }
    public List<FlightLogDetail> Records { get; set; }
    public List<FlightLogEvent> Events { get; set; }

    public FlightLog()
    {
        Header = new FlightLogHeader();
        Records = new List<FlightLogDetail>();
        Events = new List<FlightLogEvent>();
    }
    /// <summary>
    /// The header converts the scheduled flight into its older form. The parameterless constructor
    /// leaves Header.Flight null.
    /// </summary>
    public FlightLog(ScheduleFlightData flight)
    {
        Header = new FlightLogHeader(flight);
        Records = new List<FlightLogDetail>();
        Events = new List<FlightLogEvent>();
    }
}
