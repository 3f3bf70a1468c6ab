/*
 * Holds one airport record: identity and location text, coordinates and altitude, flags,
 * timestamps, runway data and a category letter, plus a distance value.
 */
namespace WCoreWS.Models;

public class AeroportModel
{
    public string? Icao { get; set; }
    public string? Nom { get; set; }
    public string? Ville { get; set; }
    public string? Pays { get; set; }
    public string? Etat { get; set; }
    public string? Region { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public double? Altitude { get; set; }
    public bool? Isactive { get; set; }
    public bool? Ishub { get; set; }
    public DateTime? Createdon { get; set; }
    public DateTime? Modifiedon { get; set; }
    public long? TransAlt { get; set; }
    public bool[]? Sim { get; set; }
    public bool[]? Activitytype { get; set; }
    public int? Longestrw { get; set; }
    public bool? Hasils { get; set; }
    public char? Categorie { get; set; }
    /// <summary>
    /// distance is the only non-nullable member, so it reads 0 when never assigned, while every
    /// other field reads null.
    /// </summary>
    public double distance { get; set; }
}
