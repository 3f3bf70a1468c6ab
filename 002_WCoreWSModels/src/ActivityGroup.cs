/*
 * Coarser grouping of activities; values follow declaration order from zero, with Autres last.
 */
namespace WCoreWS.Models;

public enum ActivityGroup
{
    VR,
    Cargo,
    VIP,
    Aeroclub,
    Autres
}
