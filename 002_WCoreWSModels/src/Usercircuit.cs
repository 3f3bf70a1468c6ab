/*
 * Tracks a pilot's progress on a circuit by the id of the last step done, plus timestamps.
 */
namespace WCoreWS.Models;

public class Usercircuit
{
    public int Id { get; set; }
    public int? Piloteid { get; set; }
    public int? Circuitid { get; set; }
    public int? Laststepiddone { get; set; }
    public DateTime? Createdon { get; set; }
    public DateTime? Modifiedon { get; set; }
}
