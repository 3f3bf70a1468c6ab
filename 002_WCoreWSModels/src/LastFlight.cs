/*
 * Holds three integers: Activity, Day and Hours.
 */
namespace WCoreWS.Models;

public class LastFlight
{
    public int Activity { get; set; }
    public int Day { get; set; }
    public int Hours { get; set; }
}
