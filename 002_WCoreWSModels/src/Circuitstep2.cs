/*
 * Holds one leg of a circuit: the owning Circuitid, its Steporder, the start and end airports with
 * their cities and names, and the distance.
 */
namespace WCoreWS.Models;

public class Circuitstep2
{
    public int Id { get; set; }
    public int Circuitid { get; set; }
    /// <summary>
    /// Steporder places this leg within its circuit.
    /// </summary>
    public int Steporder { get; set; }
    public string Icaostart { get; set; }
    public string CityStart { get; set; }
    public string StartName { get; set; }
    public string Icaoend { get; set; }
    public string CityEnd { get; set; }
    public string EndName { get; set; }
    public int Distance { get; set; }
}
