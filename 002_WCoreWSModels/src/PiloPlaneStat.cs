/*
 * Count of records for one combination of simulator, activity, aircraft and category, held as a
 * long.
 */
namespace WCoreWS.Models;

public class PiloPlaneStat
{
    public Simulator Sim { get; set; }
    public Activity Activity { get; set; }
    public string Icao { get; set; }
    public string Avion { get; set; }
    public string Category { get; set; }
    public long Count { get; set; }
}
