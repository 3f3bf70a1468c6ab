/*
 * Describes a route search: activity, category, start and end region lists, a distance range, an
 * optional start airport and an onlyMine flag.
 */
namespace WCoreWS.Models;

public class LiaisonRequestEx
{
    
    public Activity activity { get; set; }

    public char Categorie {get;set;}
    

    public List<string> startRegions { get; set; }


    public List<string> endRegions { get; set; }

    /// <summary>
    /// minDistance defaults to 0, and maxDistance has no initialiser, so it is also 0 unless set.
    /// </summary>
    public int minDistance { get; set; } = 0;
    public int maxDistance { get; set; }
    
    public string? fromIcao { get; set; } =null;
    public bool onlyMine { get; set; } = false;
}
