/*
 * Models a shared flight plan. FPPlan holds the route ends, distance, maximum altitude, counters,
 * notes and tags, plus its author User, an FPApplication and an FPRoute made of Node waypoints,
 * each carrying a Via. Several members are typed object, so they can hold a value of any shape.
 */
namespace WCoreWS.Models;

public class User
{
    public int id { get; set; }
    public string? username { get; set; }
    public string? gravatarHash { get; set; }
    public object location { get; set; }
}
public class FPApplication
{
    public int id { get; set; }
    public object name { get; set; }
    public object url { get; set; }
}
public class Via
{
    public string? type { get; set; }
    public string? ident { get; set; }
}
public class Node
{
    public string? type { get; set; }
    public string? ident { get; set; }
    public string? name { get; set; }
    public double lat { get; set; }
    public double lon { get; set; }
    public int alt { get; set; }
    /// <summary>
    /// via gives a type and ident for the node, and it may be null because it has no initialiser.
    /// </summary>
    public Via via { get; set; }
}
public class FPRoute
{
    public List<Node> nodes { get; set; }
}
public class FPPlan
{
    public int id { get; set; }
    public string? fromICAO { get; set; }
    public string? toICAO { get; set; }
    public string? fromName { get; set; }
    public string? toName { get; set; }
    public object flightNumber { get; set; }
    public double Distance { get; set; }
    public int maxAltitude { get; set; }
    public int waypoints { get; set; }
    public int likes { get; set; }
    public int downloads { get; set; }
    public int popularity { get; set; }
    public string? notes { get; set; }
    public string? encodedPolyline { get; set; }
    /// <summary>
    /// createdAt and updatedAt are kept as raw strings and are not parsed into DateTime.
    /// </summary>
    public string? createdAt { get; set; }
    public string? updatedAt { get; set; }
    public List<string>? tags { get; set; }
    public User user { get; set; }
    public FPApplication application { get; set; }
    public FPRoute route { get; set; }
}
