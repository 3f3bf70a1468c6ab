/*
 * Support issue record from a pilot, with system details, issue type, description, log, attached
 * files and reply state.
 */
namespace WCoreWS.Models;

public class Sav
{
    public int Id { get; set; }
    public int PiloteId { get; set; }
    public string Os { get; set; }
    public string Osb { get; set; }
    public int? Issuetype { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// Flag array whose length and index meaning are not fixed by this class.
    /// </summary>
    public bool[] Issueinvsim { get; set; }
    public int? Activity { get; set; }
    public string Flightlog { get; set; }
    public byte[] Files { get; set; }
    public DateTime? Createdon { get; set; }
    public string Reply { get; set; }
    public DateTime? Replyon { get; set; }
    public bool isResolved { get; set; }
    /// <summary>
    /// Solverid is a non-nullable int, so it reads zero until set.
    /// </summary>
    public int Solverid { get; set; }
}
