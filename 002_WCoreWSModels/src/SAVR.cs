/*
 * Extends Sav with string fields for type, pilot and activity.
 */
namespace WCoreWS.Models;

public class SAVR : Sav
{
    public string sType { get; set; }
    public string sPilote { get; set; }
    public string sActivity { get; set; }
}
