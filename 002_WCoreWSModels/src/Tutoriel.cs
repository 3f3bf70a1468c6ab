/*
 * Describes one entry with an Id, a Dorder, a Label, a Url, a creation time and an active flag.
 */
namespace WCoreWS.Models;
public class Tutoriel
{
    public int Id { get; set; }
    public int Dorder { get; set; }
    public string Label { get; set; }
    public string Url { get; set; }
    public DateTime Createdon { get; set; }
    public bool Isactive { get; set; }
}
