/*
 * Summarises a whole flight: the scheduled flight it came from, extremes of pitch, bank, G-force
 * and vertical speed, fault flags, runways and parkings, landing figures, distances, times, load,
 * points and ratings. The constructor that takes a ScheduleFlightData converts it with
 * ToScheduleFlightDataOld, so Flight holds the older field layout with the plane stored as an
 * SPlane. LandingDetail keeps the values for each touchdown, and these are gathered in Landings.
 */
namespace WCoreWS.Models;

public class FlightLogHeader
{
    public ScheduleFlightDataOld Flight { get; set; }
    public double minPitch { get; set; }
    public double maxPitch { get; set; }
    public double minBank { get; set; }
    public double maxBank { get; set; }
    public double minGForce { get; set; }
    public double maxGForce { get; set; }
    public double GForce { get; set; }
    public double minVS { get; set; }
    public double maxVS { get; set; }
    public bool Overspeed { get; set; }
    public bool Stall { get; set; }
    public bool TaxiOverspeed { get; set; }
    public bool SpeedRestriction { get; set; }
    public double TakeOffPitch { get; set; }
    public bool TakeOffNoFlaps { get; set; }
    public string? TakeOffRunway { get; set; }
    public string? LandingRunway { get; set; }
    public string? StartParking { get; set; }
    public string? EndParking { get; set; }
    public bool TakeOffFlapsOver5000 { get; set; }
    public bool TakeOffGearDownOver1500 { get; set; }
    public double LandingVS { get; set; }
    public double LandingSpeed { get; set; }
    public bool LandingFlapsUpUnder1000 { get; set; }
    public bool LandingGearUpOver1000 { get; set; }
    public AeroportModel? LandingAirport { get; set; }
    public int MaxAcceleration { get; set; }
    public int PauseNumber { get; set; }
    public bool FlapsDownAtParking { get; set; }
    
    public double FlightDistance { get; set; }
    public double GroundDistance { get; set; }
    public int Points { get; set; }
    public int FlightTimeMn { get; set; }
    public int GroundTimeMn { get; set; }
    public int Passengers { get; set; }
    public int Cargo { get; set; }
    public int FlightFuel { get; set; }
    public double FuelTotalCapacityLbs { get; set; }

    // infos start parking
    public DateTime StartParkingTime { get; set; }
    public int StartParkingTimeDuration { get; set; }
    /// <summary>
    /// These DateTime members are not nullable, so they read DateTime.MinValue until assigned.
    /// </summary>
    public DateTime EndParkingTime { get; set; }
    public DateTime AirborneTime { get; set; }
    public DateTime LandedTime { get; set; }
    public double StartTaxiOverspeed { get; set; }
    public double EndTaxiOverspeed { get; set; }
    public double ClimbOverSpeed5000 { get; set; }
    public double ClimbOverSpeed10000 { get; set; }
    public double DescentOverSpeed5000 { get; set; }
    public double DescentOverSpeed10000 { get; set; }
    public DateTime PCStartTime { get; set; }
    public DateTime PCEndTime { get; set; }
    public DateTime SubmitedOn { get; set; }
    public bool isNeedValidation { get; set; }
    public DateTime CorrectedOn { get; set; }
    public int Id { get; set; }

    /// <summary>
    /// ValidReason and Malus are nullable arrays and stay null until assigned.
    /// </summary>
    public bool[]? ValidReason { get; set; }

    public int[]? Malus { get; set; }

    /// <summary>
    /// The field initialiser runs under either constructor, so Landings always starts as an empty
    /// list that can take several touchdowns.
    /// </summary>
    public List<LandingDetail> Landings { get; set; } = new List<LandingDetail>();
    /// <summary>
    /// Both ratings are nullable and stay null until set.
    /// </summary>
    public double? PassengerRating { get; set; }

    public double? InstructorRating { get; set; }

    /// <summary>
    /// Leaves Flight null, so callers that need it must assign it themselves.
    /// </summary>
    public FlightLogHeader()
    {
       
    }

    public FlightLogHeader(ScheduleFlightData flight)
    {
        this.Flight = flight.ToScheduleFlightDataOld();
        this.Flight.circuitId = flight.circuitId;
    }
}



/// <summary>
/// Describes one touchdown: time, airport, runway, speed, vertical speed, position, heading,
/// attitude, G-force at contact, centreline deviation and the TdzPct figure.
/// </summary>
public class LandingDetail
{
    public DateTime LandedTime { get; set; }
    public string ICAO { get; set; }
    public string? Runway { get; set; }
    public double Speed { get; set; }
    public double VS { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }

    public double Heading { get; set; }
    
    public double Bank { get; set; }
    public double Pitch { get; set; }
    public double GForceAtTouchdown { get; set; }

    public double CenterlineDevM { get; set; }

    /// <summary>
    /// TdzPct starts at -1 instead of 0 when never assigned.
    /// </summary>
    public double TdzPct { get; set; } = -1;

    /// <summary>
    /// Prints the time as two-digit day, month and year with a 24-hour clock, then ICAO, Runway,
    /// Speed, VS, Latitude, Longitude and Heading, separated by single spaces. A null Runway prints
    /// as empty, which leaves two spaces in a row. Bank, Pitch, G-force, centreline and TdzPct are
    /// left out.
    /// </summary>
    public override string ToString(){
        return $"{LandedTime:dd/MM/yy HH:mm:ss} {ICAO} {Runway} {Speed} {VS} {Latitude} {Longitude} {Heading}";
    }
}
