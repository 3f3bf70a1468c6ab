/*
 * Mission definition with simulator, difficulty, aircraft ICAO code, points, author, description
 * and state flags.
 */
using System;

namespace WCoreWS.Models;

public class Mission
{
    public int Id { get; set; }
    public string Title { get; set; }
    public Simulator Sim { get; set; }
    public MDifficulty Difficulty { get; set; }
    public string Planeicao { get; set; }
    public int? Points { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// Mission payload held as a single string.
    /// </summary>
    public string Mdata { get; set; }
    public string Author { get; set; }
    /// <summary>
    /// Isactive and IsinTest are nullable, so unset differs from false.
    /// </summary>
    public bool? Isactive { get; set; }
    public bool? IsinTest { get; set; }
    public DateTime? Createdon { get; set; }
}
