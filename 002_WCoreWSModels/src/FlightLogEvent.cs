/*
 * Records a named Event at a PC time, with an untyped Data payload.
 */
namespace WCoreWS.Models;

public class FlightLogEvent
{
    public DateTime PCTime { get; set; }
    public string Event { get; set; }
    public Object Data { get; set; }
}
