/*
 * Carries one flight report row: date, route ends, aircraft, duration, distance, category,
 * simulator, call sign, pilot name and points.
 */
namespace WCoreWS.Models;

public class CRapport
{
    public DateTime DateVol { get; set; }
    public int Id { get; set; }
    public string? StartICAO { get; set; }
    public string? StartName { get; set; }
    public string? EndICAO { get; set; }
    public string? EndName { get; set; }
    public string Avion { get; set; }
    /// <summary>
    /// DureeMn and Distance are nullable and may be absent.
    /// </summary>
    public int? DureeMn { get; set; }
    public int? Distance { get; set; }
    public char? Categorie { get; set; }
    public string? Simulator { get; set; }

    public string? CallSign { get; set; }

    public string? PilotName { get; set; }

    public long Points { get; set; }
}
