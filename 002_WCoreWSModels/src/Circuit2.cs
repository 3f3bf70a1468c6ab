/*
 * Describes a circuit with its name, description, category, simulator flags and timestamps.
 */
namespace WCoreWS.Models;

public class Circuit2
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public char? Categorie { get; set; }
    public bool[]? Simu { get; set; }
    public DateTime? Createdon { get; set; }
    public DateTime? Modifiedon { get; set; }
    /// <summary>
    /// isVIP and isActive are plain bools, so they are false when unset.
    /// </summary>
    public bool isVIP { get; set; }
    public bool isActive { get; set; }
}
