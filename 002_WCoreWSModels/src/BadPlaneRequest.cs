/*
 * Pairs a Title with an Activity value in one request object.
 */
namespace WCoreWS.Models;

public class BadPlaneRequest
{
    public string? Title { get; set; }
    public Activity Activity { get; set; }
}
