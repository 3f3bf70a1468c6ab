/*
 * Activity kinds; each value is its declaration position, starting at zero.
 */
namespace WCoreWS.Models;

public enum Activity
{
    VR,
    Cargo,
    VIP,
    Retro,
    Aeroclub,
    Charter,
    Helico,
    Mission
}
