/*
 * Aggregated report count per simulator, activity, category and whole-hour duration.
 */
namespace WCoreWS.Models;

public class PilotReportStat
{
    public Simulator Sim { get; set; }
    public Activity Activity { get; set; }
    public char Category { get; set; }
    public int DurationHour { get; set; }
    public int Count { get; set; }
}
