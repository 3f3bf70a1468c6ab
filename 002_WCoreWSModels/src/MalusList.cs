/*
 * Defines a fixed table of fifteen penalty entries, each pairing a French label for a flight fault
 * with an integer Malus weight. The constructor adds them in a set order.
 */
namespace WCoreWS.Models;

public class MalusList
{
    /// <summary>
    /// List has no setter, so the reference is fixed after construction, but entries can still be
    /// added or changed through it.
    /// </summary>
    public List<MalusItem> List { get; }

    public MalusList()
    {
        List = new List<MalusItem>();

        // Weights range from 3, for the two taxi speed entries, to 10, for stall, G-force and
        // landing vertical speed.
        List.Add(new MalusItem { Label = "Vous avez été en survitesse", Malus = 5 });
        List.Add(new MalusItem { Label = "Vous avez décroché", Malus = 10 });
        List.Add(new MalusItem { Label = "Acceleration x2", Malus = 4 });
        List.Add(new MalusItem { Label = "Acceleration x4", Malus = 8 });
        List.Add(new MalusItem { Label = "Assiette de plus de 20 degrés", Malus = 5 });
        List.Add(new MalusItem { Label = "Assiette de moins de 20 degrés", Malus = 5 });
        List.Add(new MalusItem { Label = "Tangage de plus de 35 degrés", Malus = 5 });
        List.Add(new MalusItem { Label = "Force-G excessive", Malus = 10 });
        List.Add(new MalusItem { Label = "Vitesse verticale excessive > 4500 pieds/minutes", Malus = 8 });
        List.Add(new MalusItem { Label = "Vitesse excessive lors du TaxiStart (>30 noeuds)", Malus = 3 });
        List.Add(new MalusItem { Label = "Les trains étaient sortis au-dessus de 5000 pieds sol", Malus = 8 });
        List.Add(new MalusItem { Label = "Montée:Vous n'avez pas respecté les restrictions de vitesses en dessous de 10000 pieds 280 kt", Malus = 8 });
        List.Add(new MalusItem { Label = "Descente:Vous n'avez pas respecté les restrictions de vitesses en dessous de 10000 pieds 280 kt", Malus = 8 });
        List.Add(new MalusItem { Label = "Vitesse verticale excessive atterissage > 1000 ft/mn", Malus = 10 });
        List.Add(new MalusItem { Label = "Vitesse excessive lors du TaxiEnd (>30 noeuds)", Malus = 3 });



    }
}

/// <summary>
/// Pairs a Label with its penalty weight, Malus.
/// </summary>
public class MalusItem
{
    public string Label { get; set; }
    public int Malus { get; set; }
}
