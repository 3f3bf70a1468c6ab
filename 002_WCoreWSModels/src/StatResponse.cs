/*
 * Wraps the StatElement rows returned for a statistics query.
 */
namespace WCoreWS.Models;

public class StatResponse
{
    public List<StatElement> Results { get; set; }
}
