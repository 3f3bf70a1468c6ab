namespace WCoreWS.Models;

/// <summary>
/// Older plane shape, kept in ScheduleFlightDataOld; SCPlane.FromSPlane and ToSPlane copy it field
/// by field.
/// </summary>
public class SPlane
{
    public string Icao { get; set; }
    public string Title { get; set; }
    public int Speed { get; set; }
    public int Range { get; set; }
    public Simulator Simu { get; set; }
    public int CalsarioId { get; set; }
    public List<Activity> Activities { get; set; }
    public char Categorie { get; set; }
    public int Passengers { get; set; }
    public bool StartOverride { get; set; }
    public bool Isretractablegear { get; set; }
}
