/*
 * Holds one aircraft path string; the property name is lowercase as declared.
 */
namespace WCoreWS.Models;

public class CStartoverride
{
    public string planepath { get; set; }
}
