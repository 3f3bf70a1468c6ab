/*
 * One statistics row for a year and month, with a key, a number, hours, a pilot count and a text
 * value.
 */
namespace WCoreWS.Models;

public class StatElement
{
    public int Year { get; set; }
    public int Month { get; set; }
    public int Key { get; set; }
    public long Number { get; set; }
    public long Hours { get; set; }
    public long Pilots { get; set; }
    public string sValue { get; set; }
}
