/*
 * Describes one route between two airports, with its category, distance, simulator flags, sharing
 * state and optional circuit placement.
 */
namespace WCoreWS.Models;

public class CLiaison
{
    public long Id { get; set; }
    
    public char Categorie { get; set; }

    public string? StartIcao { get; set; }

    public string? StartName { get; set; }

    public string? EndIcao { get; set; }

    public string? EndName { get; set; }

    public long Distance { get; set; }

    public long PdvId { get; set; }

    public bool[]? Sim { get; set; }

    public Activity? lt { get; set; }

    public bool isShared { get; set; }

    /// <summary>
    /// Piloteid defaults to 0 and isNew to false until a caller sets them.
    /// </summary>
    public long Piloteid { get; set; } = 0;

    public bool isNew { get; set; } = false;

    public int CircuitId { get;set; }
    public int CircuitStepId { get;set; }

    public int CircuitStepOrder { get;set; }

}
