/*
 * Three-level difficulty used by Mission, without the Reseau value of Difficulty.
 */
namespace WCoreWS.Models;

public enum MDifficulty
{
    Facile,
    Moyen,
    Difficile,
}
