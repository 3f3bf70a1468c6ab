/*
 * Aircraft usage count grouped by activity group, simulator, category and ICAO code.
 */
namespace WCoreWS.Models;

public class PlaneStat
{
    public ActivityGroup ActivityGroup { get; set; }
    public Simulator SSimulator { get; set; }
    public char Category { get; set; }
    public string PlaneIcao { get; set; }
    public int Count { get; set; }
}
