/*
 * Archive file for a mission, held as raw bytes under its file name.
 */
namespace WCoreWS.Models;

public class Missionzip
{
    public int Missionid { get; set; }
    public string Filename { get; set; }
    public byte[] Body { get; set; }
    public DateTime? Createdon { get; set; }
}
