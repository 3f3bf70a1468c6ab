/*
 * Route record linking start and end ICAO codes for an activity, with an optional category, fleet
 * id and distance.
 */
namespace WCoreWS.Models;

public class CLiaisonsjour
{
    public int Id { get; set; }
    public Activity Activite { get; set; }
    public char? Category { get; set; }
    public string IcaoStart { get; set; }
    public string IcaoEnd { get; set; }
    public int? Flotteid { get; set; }
    public double? Distance { get; set; }
}
