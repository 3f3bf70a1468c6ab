/*
 * Carries the choices behind one scheduled flight as public fields: simulator, plane, airport,
 * activity, regions, route, difficulty, plan and flags. It can convert itself to
 * ScheduleFlightDataOld. That older type has the same fields except isFromFlightPlan, isMSFSCareer
 * and isSimbrief, and it stores the plane as an SPlane instead of an SCPlane.
 */
namespace WCoreWS.Models;

public class ScheduleFlightData
{
    public Simulator curSimulator;
    public string curPlaneICAO;
    public string curAirportICAO;
    public Activity selectedActivity;
    public Simulator selectedSimulator;
    public int selectedDuree;
    public List<string>? selectedStartRegions;
    public List<string>? selectedEndRegions;
    public SCPlane? selectedPlane;


    public CLiaison? selectedLiaison;
    public Difficulty selectedDifficulty;
    public bool isGeneratePlan;

    public string? FSPlan;
    public int DureeMn;

    public bool isChangeHub;

    public bool isHub;

    public bool isNextFlight;

    public int circuitId;

    public int? bonus;

    public bool isFromFlightPlan;

    /// <summary>
    /// isMSFSCareer and isSimbrief start false and are not carried into the older form.
    /// </summary>
    public bool isMSFSCareer = false;

    public bool isSimbrief = false;

    /// <summary>
    /// Copies field by field into a new ScheduleFlightDataOld. The region lists and selectedLiaison
    /// are reference types, so the new object shares those same instances with this one, and later
    /// edits show in both.
    /// </summary>
    public ScheduleFlightDataOld ToScheduleFlightDataOld()
    {
        var oldObj = new ScheduleFlightDataOld();
        
        oldObj.curSimulator = this.curSimulator;
        oldObj.curPlaneICAO = this.curPlaneICAO;
        oldObj.curAirportICAO = this.curAirportICAO;
        oldObj.selectedActivity = this.selectedActivity;
        oldObj.selectedSimulator = this.selectedSimulator;
        oldObj.selectedDuree = this.selectedDuree;
        oldObj.selectedStartRegions = this.selectedStartRegions;
        oldObj.selectedEndRegions = this.selectedEndRegions;
        // This is the only field that is converted rather than assigned, because the two classes
        // hold different plane types.
        oldObj.selectedPlane = SCPlane.ToSPlane(this.selectedPlane);
        oldObj.selectedLiaison = this.selectedLiaison;
        oldObj.selectedDifficulty = this.selectedDifficulty;
        oldObj.isGeneratePlan = this.isGeneratePlan;
        oldObj.FSPlan = this.FSPlan;
        oldObj.DureeMn = this.DureeMn;
        oldObj.isChangeHub = this.isChangeHub;
        oldObj.isHub = this.isHub;
        oldObj.isNextFlight = this.isNextFlight;
        oldObj.circuitId = this.circuitId;
        oldObj.bonus = this.bonus;
        return oldObj;
    }    
}
/// <summary>
/// Older layout of the same flight choices. FlightLogHeader.Flight stores this form.
/// </summary>
public class ScheduleFlightDataOld
{
    public Simulator curSimulator;
    public string curPlaneICAO;
    public string curAirportICAO;
    public Activity selectedActivity;
    public Simulator selectedSimulator;
    public int selectedDuree;
    public List<string>? selectedStartRegions;
    public List<string>? selectedEndRegions;


    public SPlane? selectedPlane;


    public CLiaison? selectedLiaison;
    public Difficulty selectedDifficulty;
    public bool isGeneratePlan;

    public string? FSPlan;
    public int DureeMn;

    public bool isChangeHub;

    public bool isHub;

    public bool isNextFlight;

    public int circuitId;

    public int? bonus;
}
