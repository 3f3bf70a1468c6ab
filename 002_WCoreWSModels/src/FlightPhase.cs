/*
 * Flight phases from ParkingStart to ParkingEnd; values are declaration positions from zero.
 */
namespace WCoreWS.Models;

public enum FlightPhase
{
    ParkingStart,
    TaxiStart,
    TakeOff,
    Climb,
    Cruise,
    Descent,
    Approach,
    Landing,
    Landed,
    TaxiEnd,
    ParkingEnd
}
