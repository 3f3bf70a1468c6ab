/*
 * Difficulty levels, including Reseau as a fourth value not found in MDifficulty.
 */
namespace WCoreWS.Models;

public enum Difficulty 
{
    Facile,
    Moyen,
    Difficile,
    Reseau
}
