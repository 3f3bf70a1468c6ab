/*
 * Statistics query over a date range for a named series.
 */
namespace WCoreWS.Models;

public class StatRequest
{
    public DateTime DateFrom { get; set; }
    public DateTime DateTo { get; set; }
    public string Serie { get; set; }

}
