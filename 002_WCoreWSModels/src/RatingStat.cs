/*
 * Passenger and instructor ratings, either of which may be null.
 */
namespace WCoreWS.Models;

public class RatingStat
{
    public double? PassengersRating { get; set; }
    public double? InstructorRating { get; set; }
}
