/*
 * Groups an activity, a simulator, a date, the start and end airports, an aircraft, a FlotteId and
 * a category into one record.
 */
namespace WCoreWS.Models;

public class Situation
{
    public Activity Activite { get; set; }
    public Simulator Sim { get; set; }
    public DateTime Date { get; set; }
    public string IcaoStart { get; set; }
    public string IcaoEnd { get; set; }
    public string Avion { get; set; }
    public int FlotteId { get; set; }
    public char Categorie { get; set; }
}
