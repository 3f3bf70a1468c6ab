/*
 * Airport record with identity, location, status flags, timestamps and runway details; most fields
 * are nullable, so an unset value stays distinct from zero or false.
 */
namespace WCoreWS.Models;

public class Aeroport
{
    public string Icao { get; set; }
    public string Nom { get; set; }
    public string Ville { get; set; }
    public string Pays { get; set; }
    public string Etat { get; set; }
    public string Region { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public double? Altitude { get; set; }
    public bool? Isactive { get; set; }
    public bool? Ishub { get; set; }
    public DateTime? Createdon { get; set; }
    public DateTime? Modifiedon { get; set; }
    public long? TransAlt { get; set; }
    /// <summary>
    /// Sim and Activitytype are flag arrays whose length and index meaning are not fixed by this
    /// class.
    /// </summary>
    public bool[] Sim { get; set; }
    public bool[] Activitytype { get; set; }
    public int? Longestrw { get; set; }
    public bool? Hasils { get; set; }
    /// <summary>
    /// Single-character category, null when unset.
    /// </summary>
    public char? Categorie { get; set; }
    public bool? Ishydro { get; set; }
}
