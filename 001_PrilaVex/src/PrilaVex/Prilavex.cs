using CCalsario;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PrilaVex
{
    #region "Interfaces"

    /// <summary>
    /// Contract the client uses to drive a simulator connection, covering the session, events,
    /// time, pause, rate, payload, fuel, weather, spawned objects and raw variable writes.
    /// </summary>
    public interface IBaseSimConnectWrapper
    {
        string Connect();

        int GetUserSimConnectWinEvent();

        void ReceiveSimConnectMessage();

        void SetWindowHandle(IntPtr _hWnd);

        void Disconnect();

        /// <summary>
        /// Start and Stop are separate from Connect and Disconnect, so a session can be open
        /// without running, and the reverse.
        /// </summary>
        void Start();

        void Stop();

        /// <summary>
        /// Latest snapshot of simulator data held by the implementation.
        /// </summary>
        SimData Current { get; }

        void LoadFlight(string file);

        /// <summary>
        /// Both arguments are typed as Enum so that any of the group and event enums in this file
        /// can be passed. The underlying number is what identifies the group or event.
        /// </summary>
        void TransmitEvent(Enum group, Enum simevent);

        bool LoadWeatherTheme(string theme);

        bool LoadFlightPlan(string fpath);

        bool SetData(Enum defid, double dvalue);

        /// <summary>
        /// Returns a string rather than a bool, so callers read the outcome as text.
        /// </summary>
        string SetPayload(string stationname, double weight);

        string SetFuel(double volume);

        void WriteDateAndTime(DateTime utc);

        void WriteMessage(string message, MessageTypeEnum type, short seconds);

        /// <summary>
        /// The type of Value in FSEventArgs depends on which FSEventType is raised.
        /// </summary>
        event EventHandler<FSEventArgs>? RaiseFSEvent;

        //Simconnect
        bool SetSimulationRateNormal();

        /// <summary>
        /// isMinus selects the direction: true steps the rate down and false steps it up.
        /// </summary>
        bool SetSimulationRate(bool isMinus);

        /// <summary>
        /// Three separate pause setters exist. SetStandardPause and SetActivePause match the
        /// PausedStandard and PausedActive events below.
        /// </summary>
        void SetPause(bool isPause);

        void SetStandardPause(bool isPaused);

        void SetActivePause(bool isPaused);

        string GetPlaneEditor();

        /// <summary>
        /// Spawned objects are handled as a stack: DespawnLastObject takes no id, so only the most
        /// recent spawn can be removed this way.
        /// </summary>
        bool SpawnObject(Object2Spawn obj);

        bool DespawnLastObject();

        //movement

        bool SetSOWaypoints(uint objectid, List<SpawnObjectWaypoint> wpts);

        //PDV
        bool MovePlane(GeoCoordinatePortable.GeoCoordinate g);

        //METAR

        void SetMetar(string metar);

        event EventHandler<FSDataReceived>? DataReceived;

        /// <summary>
        /// The data argument is a uint, so a signed value has to be converted before it is sent.
        /// </summary>
        void PTransmitEvent(TEvents newEvent, uint data);

        //FSTraffic
        void PSetData(DEFINITION definition, object data);

        void WriteSimVar(string simVarName, string unit, double value);

        /// <summary>
        /// The value is an int, so fractional dataref values cannot be written through this method.
        /// </summary>
        void WriteXPDataref(string datarefPath, int value);

        void WriteFSUIPC_FailureFlaps(bool active);
    }

    /// <summary>
    /// Traffic injection API. Callers refer to aircraft by simulator object id, not by the reqId
    /// used to spawn them.
    /// </summary>
    public interface IFlightShareTraffic
    {
        /// <summary>
        /// reqId pairs this spawn request with the RequestId of a later TrafficObjectAssigned
        /// event. The ObjectId in that event is the id that Move, Update and Remove expect.
        /// </summary>
        bool SpawnTrafficAircraft(string title, string tailNumber, double lat, double lon, double altFt, double pitch, double bank, double headingDeg, double gsKts, bool onGround, uint reqId);

        bool MoveTrafficAircraft(uint objectId, TrafficInjectionData data);

        void UpdateTrafficAircraftVelocity(uint objectId, TrafficVelocityData vel);

        void RemoveTrafficAircraft(uint objectId);

        event EventHandler<TrafficObjectAssignedArgs>? TrafficObjectAssigned;
    }

    #endregion "Interfaces"

    #region "SimConnect required data"

    /// <summary>
    /// Members count up from 0 with no explicit values, so inserting a member renumbers every
    /// member after it.
    /// </summary>
    public enum NOTIFICATION_GROUPS
    {
        Sim = 0,
        Plane,
        AutoPilot,
        NavCom,
        FS2020,
        RTEEVENTS,
        CLEVENTS,
        Keys
    };

    /// <summary>
    /// DEFINITIONS shares the numbers 0 to 4 with DATA_REQUESTS. The two enums are separate ids, so
    /// the overlap does not cause a clash.
    /// </summary>
    public enum DEFINITIONS
    {
        Sim = 0,
        Plane = 1,
        AutoPilot = 2,
        NavCom = 3,
        FS2020 = 4,
        /// <summary>
        /// These values are spaced by 100, so one id per payload station can be added to the base,
        /// for example PayloadName plus 3 gives 203.
        /// </summary>
        PayloadName = 200,
        PayloadWeight = 300,
        Payloads = 400,
        AutoPilotHDG = 401,
        Lights = 402,
        SetPayload = 403,
        SetSimulationRate = 404,
        GetSimulationRate = 405,
        SpawnWaypoints = 406,
        PlaneInit = 407,
        PositionData = 408,
        Weather = 409,
        PauseState = 410,
        /// <summary>
        /// Traffic definitions start at 1000 so they stay clear of the 400-range single definitions
        /// above.
        /// </summary>
        TrafficPosition = 1000,
        TrafficUpdateData = 1001,
        TrafficVelocityData = 1002,
    };

    /// <summary>
    /// This enum mixes explicit and implicit values. Lights follows Payloads = 400 and so is 401,
    /// and any new implicit member takes the previous value plus 1.
    /// </summary>
    public enum DATA_REQUESTS
    {
        Sim = 0,
        Plane,
        AutoPilot,
        NavCom,
        FS2020,
        PayloadName = 200,
        PayloadWeight = 300,
        Payloads = 400,
        Lights,
        /// <summary>
        /// ACPath and FlightLoaded sit at 100 and 101, below the 200-range payload ids, even though
        /// they are declared after them.
        /// </summary>
        ACPath = 100,
        SimulationRate = 500,
        /// <summary>
        /// The 600 range is used for spawn and release requests, and the 700 range for ground and
        /// pause requests.
        /// </summary>
        AISpawn=600,
        FlightLoaded = 101,
        AI_DESPAWN = 601,
        FSTrafficRelease=602,
        RefreshDataRequest = 700,
        StartTugMode = 701,
        ExitTypeRequest = 702,
        ExitOpenRequest=703,
        PauseState = 705,
        /// <summary>
        /// Equal to DEFINITIONS.TrafficPosition, but this is a request id, not a definition id.
        /// </summary>
        FSTrafficSpawn=1000,

    }

    /// <summary>
    /// Members have no explicit values, so their numbers depend on declaration order.
    /// </summary>
    public enum EVENTS
    {
        UNPAUSE,
        PAUSE,
        PAUSE_SET,
        PAUSE_EX1_SET,
        SIM_RATE_DECR,
        SIM_RATE_INCR,
        Lights,
        Failures,
        AircraftLoaded,
        Crashed,
        FlightLoaded,
    };

    /// <summary>
    /// These numeric ids are fixed and are passed as raw event numbers. They must not be
    /// renumbered.
    /// </summary>
    public enum SETEVENTS
    {
        UNPAUSE = 65795,
        PAUSE = 65794,
        PAUSE_SET = 65796,
        PAUSE_EX1_SET = 65797,
    };

    public enum SETGROUPID
    {
        /// <summary>
        /// A single fixed group id, kept as an enum so it can be passed where an Enum argument is
        /// expected.
        /// </summary>
        FLAG = 2000000000
    }

    public enum REQUEST
    {
        DataStruct
    }

    /// <summary>
    /// Ids count up from 100. SetPayload here is 103 and is separate from DEFINITIONS.SetPayload =
    /// 403: SimConnect keeps one id space for all of a client's data definitions, so these stay
    /// clear of the DEFINITIONS ids.
    /// </summary>
    public enum DEFINITION
    {
        DataStruct = 100,
        FailureSimVarWrite,
        SetFuel,
        SetPayload,
        Text,
        SetPosition,
        RefreshDataStruct,
        ExitTypeStruct,
        ExitOpenStruct,
        PushbackWait,
        VelocityX,
        VelocityY,
        VelocityZ,
        RotationX,
        RotationY,
        RotationZ,

    };
    public enum EVENT_CTRL
    {
        PAUSE = 0,
        ABORT,
        CLOCK,
        KPD,
        KPU
    }

    #endregion "SimConnect required data"

    #region "SimConnect visible data"

    /// <summary>
    /// The numbers are explicit, so the order of the members does not affect their values. None = 0
    /// is the default of an unset field.
    /// </summary>
    public enum SimType
    {
        None = 0,
        FSX = 1,
        P3D = 2,
        FS2020 = 3,
        XPlane = 4
    };

    /// <summary>
    /// Data type of a simulator variable. The numbers are SimConnect's, so a connector passes the
    /// value on as its own data type by a cast.
    /// </summary>
    public enum SC_DATATYPE
    {
        INT32 = 1,
        FLOAT64 = 4,
        STRING256 = 9
    };

    /// <summary>
    /// Définition Payload Station
    /// </summary>
    public class SimVarDef
    {
        public int Order;
        public DEFINITIONS Def;
        public string Name;
        public string Unit;
        public SC_DATATYPE FSType;

        public SimVarDef(int order, DEFINITIONS def, string name, string unit, SC_DATATYPE ftype)
        {
            Order = order;
            Def = def;
            Name = name;
            Unit = unit;
            FSType = ftype;
        }
    }

    /// <summary>
    /// Structure Simconnect du payload
    /// </summary>
    public class Cpayload
    {
        public Cpayload()
        {
        }

        public int Number { get; set; }
        public string Name { get; set; } = null!;
        public string Class { get; set; } = null!;
        /// <summary>
        /// InitialValue is kept next to Value, so the starting weight stays available after Value
        /// changes.
        /// </summary>
        public double InitialValue { get; set; }
        public double Value { get; set; }
    };

    #endregion "SimConnect visible data"

    #region "Event messages"



    /// <summary>
    /// Event parameter for RaiseFSEvent
    /// </summary>
    public class FSEventArgs : EventArgs
    {
        public FSEventArgs(FSEventType fsevent, object value = null)
        {
            this.Event = fsevent;
            this.Value = value;
        }

        public FSEventType Event { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Event data parameter for DataReceived
    /// </summary>
    public class FSDataReceived : EventArgs
    {
        public DATA_REQUESTS Request { get; }
        public object? Data { get; }

        public FSDataReceived(DATA_REQUESTS request, object? data)
        {
            Request = request;
            Data = data;
        }
    }

    /// <summary>
    /// Event parameter for TrafficObjectAssigned
    /// </summary>
    public class TrafficObjectAssignedArgs : EventArgs
    {
        public TrafficObjectAssignedArgs()
        {
        }

        public uint RequestId { get; set; }

        public uint ObjectId { get; set; }
    }

    public enum FSEventType
    {
        SimulationRate,
        Paused,
        PausedStandard,
        PausedActive,
        Unpaused,
        TimeChanged,
        PlaneChanged,
        Crashed,
        SimStopped,
        AircraftLoaded,
        Slew,
        Refuel,
        FlightSaved,
        PausePosition
    }

    #endregion "Event messages"

    /// <summary>
    /// Starts at 1000 and counts up, so each client event has a distinct id. Inserting a member
    /// shifts all members after it.
    /// </summary>
    public enum TEvents
    {
        KEY_TOGGLE_ELECTRICAL_FAILURE = 1000,
        KEY_TOGGLE_ENGINE1_FAILURE,
        KEY_TOGGLE_ENGINE2_FAILURE,
        KEY_TOGGLE_ENGINE3_FAILURE,
        KEY_TOGGLE_ENGINE4_FAILURE,
        KEY_TOGGLE_HYDRAULIC_FAILURE,
        KEY_TOGGLE_PITOT_BLOCKAGE,
        KEY_TOGGLE_STATIC_PORT_BLOCKAGE,
        KEY_TOGGLE_VACUUM_FAILURE,
        KEY_TOGGLE_TOTAL_BRAKE_FAILURE,
        KEY_LANDING_LIGHTS_OFF,
        KEY_LANDING_LIGHTS_ON,
        KEY_LANDING_LIGHTS_SET,
        KEY_LANDING_LIGHTS_TOGGLE,
        ZULU_YEAR_SET,
        ZULU_DAY_SET,
        ZULU_HOURS_SET,
        ZULU_MINUTES_SET,
        PAUSE_SET,
        SLEW_SET,
        SIM_RATE_INCR,
        SIM_RATE_DECR,
        TOGGLE_PUSHBACK,
        TOGGLE_JETWAY,
        TOGGLE_AIRCRAFT_EXIT,
        TOGGLE_PARKING_BRAKES,
        TOGGLE_RAMPTRUCK,
        SET_TUG_HEADING,
        REQUEST_FUEL,
        REQUEST_LUGGAGE,
        REQUEST_POWER_SUPPLY,
        REQUEST_CATERING,
        KEY_FUEL_SELECTOR_1_OFF,
        KEY_FUEL_SELECTOR_2_OFF,
        KEY_FUEL_SELECTOR_3_OFF,
        KEY_FUEL_SELECTOR_4_OFF,
        KEY_MIXTURE1_SET,
        KEY_MIXTURE2_SET,
        KEY_MIXTURE3_SET,
        KEY_MIXTURE4_SET,
        KEY_THROTTLE1_SET,
        KEY_THROTTLE2_SET,
        KEY_THROTTLE3_SET,
        KEY_THROTTLE4_SET,
        Beacon,
        strobe,
        taxiLight,
        navLight,
        logoLight,
        spoiler,
        AP,
        IrsBonusToggle,
    };

    /// <summary>
    /// The underlying type is uint so these values can be used directly as unsigned ids. Each value
    /// must stay unique.
    /// </summary>
    public enum SYSTEMEVENTS: uint
    {
        SIMSTOP = 20,
        SIMSTART = 30,
        AIRLOADED = 40,
        FLIGHTLOADED = 50,
        FLIGHTSAVED=60,
        FRAME = 550,
        DEFAULT = 999,
        ONESEC = 1000,
        SIXHERTZ = 2167,
        FOURSECS = 4000,

        //For TextMesagesBlock
        SHOWTEXT_CONNECTED = 5544,
        SHOWTEXT_STARTRECORDING = 5545,
        SHOWTEXT_STOPRECORDING = 5546,
        SHOWTEXT_DISCONNECTED = 5547,
        SHOWTEXT_GENERALTEXT = 5548,
        PUSH_TO_TALK_UP = 44434,
        PUSH_TO_TALK_DOWN = 44435,
        SLIDER = 44436,
        XAXIS = 44437,
        YAXIS = 44438,
        RZAXIS = 44439,
        POV = 44440,
        RECORD_KEY_UP = 77780,
        RECORD_KEY_DOWN = 77781,
        PLAY_KEY_UP = 77782,
        PLAY_KEY_DOWN = 77783,
        FWD_KEY_UP = 77784,
        /// <summary>
        /// The FWD and BKW values are not consecutive: FWD_KEY_DOWN is 77789, after the BKW pair.
        /// </summary>
        BKW_KEY_UP = 77786,
        BKW_KEY_DOWN = 77787,
        FWD_KEY_DOWN = 77789,
        SLIDER_FWD_KEY_DOWN = 77790,
        SLIDER_FWD_KEY_UP = 77791,
        SLIDER_BKW_KEY_DOWN = 77792,
        SLIDER_BKW_KEY_UP = 77793,
        EVENT_MENU_ENTRY = 77794,
        EVENT_MENU_LOAD = 77795,
        EVENT_MENU_RESUME = 77796,
        EVENT_MENU_PLAY = 77797,
        EVENT_MENU_REC = 77798,
        EVENT_MENU_STOP = 77799,
        EVENT_MENU_ENTRYRENDERING = 77800,
        EVENT_MENU_STARTCAPTUREVIDEO = 77801,
        EVENT_MENU_STOPCAPTUREVIDEO = 77802,
        PAUSED = 77803,
        UNPAUSED = 77804,
        PAUSE_EX1 = 77805
    };

    /// <summary>
    /// Counts up from 0 with no explicit values, so the numbers depend on declaration order.
    /// </summary>
    public enum RTEvents
    {
        ZULU_YEAR_SET = 0,
        ZULU_DAY_SET,
        ZULU_HOURS_SET,
        ZULU_MINUTES_SET,
        PAUSE,
        SLEW_SET,
        CRASHED,
        AIRCRAFTLOADED,
        SIMPAUSED,
        SIMUNPAUSED,
        SIM_RATE_INCR,
        SIM_RATE_DECR
    }

    public enum NOTIF_GROUP
    {
        ZULU_YEAR_SET = 0,
        ZULU_DAY_SET,
        ZULU_HOURS_SET,
        ZULU_MINUTES_SET,
        PAUSE_SET,
        PAUSE_EX1_SET,
        SLEW_SET
    }

    public enum MessageTypeEnum
    {
        Info,
        Success,
        Warning,
        Error
    }

    #region Structures

    /// <summary>
    /// Lights structure
    /// </summary>
    public struct stLights
    {
        public bool Beacon;
        public bool Taxi;
        public bool Nav;
        public bool Strobe;
        public bool Landing;
    };

    /// <summary>
    /// Payload set structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FSSetPayloadStruct
    {
        public int[] Payloads;
    }

    /// <summary>
    /// Structure pour les FS2020 régler sur OnDataReceived
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StFS2020
    {
        /// <summary>
        /// The touchdown latitude and longitude are in radians, while the touchdown pitch, bank and
        /// heading are in degrees.
        /// </summary>
        public double PlaneTouchdownLatitude;            // "TOUCHDOWN LATITUDE"; "radians",
        public double PlaneTouchdownLongitude;           // "TOUCHDOWN LONGITUDE", "radians",
        public double PlaneTouchdownPitchDegrees;        // "TOUCHDOWN PITCH", "degrees",
        public double PlaneTouchdownBankDegrees;         // "TOUCHDOWN BANK", "degrees",
        public double PlaneTouchdownHeadingDegreesMagnetic; // "TOUCHDOWN HEADING", "degrees magnetic",
        public double PlaneTouchdownHeadingDegreesTrue;  // "TOUCHDOWN HEADING", "degrees",
        public double PlaneTouchdownNormalVelocity;      // "TOUCHDOWN NORMAL VELOCITY", "feet per second",
    };

    /// <summary>
    /// Structure pour AutoPilot
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StAutoPilot
    {
        public Boolean AutopilotAvailable;          // "AUTOPILOT AVAILABLE", "bool"
        public Boolean AutopilotMaster;             // "AUTOPILOT MASTER", "bool"
        public int AutopilotNavSelected;            // "AUTOPILOT NAV SELECTED", "number" Voir 1>172 ;pour NAV 1>172;1>174
        public Boolean AutopilotWingLeveler;        // "AUTOPILOT WING LEVELER", "bool"
        public Boolean AutopilotNav1Lock;           // "AUTOPILOT NAV1 LOCK", "bool"
        public Boolean AutopilotHeadingLock;        // "AUTOPILOT HEADING LOCK", "bool"
        public int AutopilotHeadingLockDir;         // "AUTOPILOT HEADING LOCK DIR", "degrees",
        public Boolean AutopilotAltitudeLock;       // "AUTOPILOT ALTITUDE LOCK", "bool"
        public double AutopilotAltitudeLockVar;     // "AUTOPILOT ALTITUDE LOCK VAR", "feet"),
        public Boolean AutopilotAttitudeHold;       // "AUTOPILOT ATTITUDE HOLD", "bool"
        public Boolean AutopilotGlideslopeHold;     // "AUTOPILOT GLIDESLOPE HOLD", "bool"
        public int AutopilotPitchHoldRef;           // "AUTOPILOT PITCH HOLD REF", "number",
        public Boolean AutopilotApproachHold;       // "AUTOPILOT APPROACH HOLD", "bool"
        public Boolean AutopilotBackcourseHold;     // "AUTOPILOT BACKCOURSE HOLD", "bool"
        public double AutopilotVerticalHoldVar;     // "AUTOPILOT VERTICAL HOLD VAR", "feet/minute"),
        public Boolean AutopilotPitchHold;          // "AUTOPILOT PITCH HOLD", "bool"
        public Boolean AutopilotFlightDirectorActive;// "AUTOPILOT FLIGHT DIRECTOR ACTIVE", "bool"),
        public double AutopilotFlightDirectorPitch; // "AUTOPILOT FLIGHT DIRECTOR PITCH", "degrees"),
        public double AutopilotFlightDirectorBank;  // "AUTOPILOT FLIGHT DIRECTOR BANK", "degrees"),
        public Boolean AutopilotAirspeedHold;       // "AUTOPILOT AIRSPEED HOLD", "bool"
        public double AutopilotAirspeedHoldVar;     // "AUTOPILOT AIRSPEED HOLD VAR", "knots"),
        public Boolean AutopilotMachHold;           // "AUTOPILOT MACH HOLD", "bool"
        public int AutopilotMachHoldVar;            // "AUTOPILOT MACH HOLD VAR", "number"),
        public Boolean AutopilotYawDamper;          // "AUTOPILOT YAW DAMPER", "bool"
        public int AutopilotRpmHoldVar;             // "AUTOPILOT RPM HOLD VAR", "rpm"),
        public Boolean AutopilotThrottleArm;        // "AUTOPILOT THROTTLE ARM", "bool"
        public Boolean AutopilotTakeoffPowerActive; // "AUTOPILOT TAKEOFF POWER ACTIVE", "bool"),
        public Boolean AutothrottleActive;          // "AUTOTHROTTLE ACTIVE", "bool"
        public Boolean AutopilotVerticalHold;       // "AUTOPILOT VERTICAL HOLD", "bool"
        public Boolean AutopilotRpmHold;            // "AUTOPILOT RPM HOLD", "bool"
        public double AutopilotMaxBank;             // "AUTOPILOT MAX BANK", "degrees"),
    };

    /// <summary>
    /// Structure pour Com/Nav
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StNavCom
    {
        public Boolean Nav1Available;       // "NAV HAS NAV:1 ", "bool"
        public double Nav1ActiveFrequency;  // "NAV ACTIVE FREQUENCY:1", "MHz",
        public double Nav1StandbyFrequency; // "NAV STANDBY FREQUENCY:1", "MHz",
        public double Com1ActiveFrequency;  // "COM ACTIVE FREQUENCY:1", "MHz",
        public double Com1StandbyFrequency; // "COM STANDBY FREQUENCY:1", "MHz",
        public double AdfActiveFrequency;   // "ADF ACTIVE FREQUENCY:1", "kHz",
        public double AdfStandbyFrequency;  // "ADF STANDBY FREQUENCY:1", "kHz",
        public Boolean Nav2Available;       // "NAV HAS NAV:2 ", "bool"
        public double Nav2ActiveFrequency;  // "NAV ACTIVE FREQUENCY:2", "MHz",
        public double Nav2StandbyFrequency; // "NAV STANDBY FREQUENCY:2", "MHz",
        public double Com2ActiveFrequency;  // "COM ACTIVE FREQUENCY:2", "MHz",
        public double Com2StandbyFrequency; // "COM STANDBY FREQUENCY:2", "MHz",
        public UInt32 Transponder;          // "TRANSPONDER CODE:2", "Bcd16"
    };

    /// <summary>
    /// Structure pour Plane
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StPlane
    {
        public int LightStates;                 //"LIGHT STATES", "Mask"
        public double PlaneLatitude;            // "PLANE LATITUDE", "degrees latitude"),
        public double PlaneLongitude;           // "PLANE LONGITUDE", "degrees longitude"),
        public double PlaneAltitude;            // "PLANE ALTITUDE", "feet", //IMU Error
        public double PlaneAltAboveGround;      // "PLANE ALT ABOVE GROUND", "feet", //IMU Error
        public double PlanePitchDegrees;        // "PLANE PITCH DEGREES", "degrees", //IMU Error
        public double PlaneBankDegrees;         // "PLANE BANK DEGREES", "degrees", //IMU Error
        public double PlaneHeadingDegreesMagnetic; // "PLANE HEADING DEGREES MAGNETIC", "degrees", //IMU Error
        public double PlaneHeadingDegreesTrue;  // "PLANE HEADING DEGREES TRUE", "degrees", //IMU Error
        public double AmbientDensity;           // "AMBIENT DENSITY", "relative density according to standard day pressure at 1013 mb at sea level",
        public double AmbientTemperature;       // "AMBIENT TEMPERATURE", "celsius",
        public double AmbientPressure;          // "AMBIENT PRESSURE", "inHg",
        public double AmbientWindVelocity;      // "AMBIENT WIND VELOCITY", "knots",
        public double AmbientWindDirection;     // "AMBIENT WIND DIRECTION", "degrees",
        public int AmbientPrecipState;          // "AMBIENT PRECIP STATE", "number",
        /// <summary>
        /// Holds millibars, while AmbientPressure above holds inHg.
        /// </summary>
        public double QNHSet;                   // "KOHLSMAN SETTING MB", "millibars",
        public double SeaLevelPressure;         // "SEA LEVEL PRESSURE", "millibars", //IMU Error
        public double TotalAirTemperature;      // "TOTAL AIR TEMPERATURE", "celsius",
        public Boolean AmbientInCloud;          // "AMBIENT IN CLOUD", "bool" 
        public double AmbientVisibility;        // "AMBIENT VISIBILITY", "metres"),
        public Boolean StallWarning;            // "STALL WARNING", "bool" 
        public Boolean OverspeedWarning;        // "OVERSPEED WARNING", "bool" 
        public double AttitudeIndicatorPitchDegrees;  // "ATTITUDE INDICATOR PITCH DEGREES", "degrees",  //IMU Ok
        public double AttitudeIndicatorBankDegrees;   // "ATTITUDE INDICATOR BANK DEGREES", "degrees",   //IMU Ok
        public double IncidenceAlpha;           // "INCIDENCE ALPHA", "degrees"),               //IMU Error ?
        public double GroundVelocity;           // "GROUND VELOCITY", "knots"   ,               //IMU Error
        public double VelocityWorldX;           // "VELOCITY WORLD X", "feet per second",       //IMU Error
        public double VelocityWorldY;           // "VELOCITY WORLD Y", "feet per second",       //IMU Error
        public double VelocityWorldZ;           // "VELOCITY WORLD Z", "feet per second",       //IMU Error
        public double EstimatedFuelFlow;        // "ESTIMATED FUEL FLOW", "lbs per hour"        //IMU Error
        public double FuelTotalQuantity;        // "FUEL TOTAL QUANTITY", "Gallons");     //Payload format, used for Cargo
        public Boolean Beacon;                  // "LIGHT BEACON ON", "bool");
        public Boolean Taxi;                    // "LIGHT TAXI ON", "bool");
        public Boolean Nav;                     // "LIGHT NAV ON", "bool");
        public Boolean Strobe;                  // "LIGHT STROBE ON", "bool");
        public Boolean Landing;                 // "LIGHT LANDING ON", "bool");
        public int FuelTankCenterQuantity;      // "FUEL TANK CENTER QUANTITY", "gallons");     //Payload format, used for Refuel
        public int FuelTankCenter2Quantity;     // "FUEL TANK CENTER2 QUANTITY", "gallons");    //Payload format, used for Refuel
        public int FuelTankCenter3Quantity;     // "FUEL TANK CENTER3 QUANTITY", "gallons");    //Payload format, used for Refuel
        public int FuelTankLeftMainQuantity;    // "FUEL TANK LEFT MAIN QUANTITY", "gallons");  //Payload format, used for Refuel
        public int FuelTankLeftAuxQuantity;     // "FUEL TANK LEFT AUX QUANTITY", "gallons");   //Payload format, used for Refuel
        public int FuelTankLeftTipQuantity;     // "FUEL TANK LEFT TIP QUANTITY", "gallons");   //Payload format, used for Refuel
        public int FuelTankRightMainQuantity;   // "FUEL TANK RIGHT MAIN QUANTITY", "gallons"); //Payload format, used for Refuel
        public int FuelTankRightAuxQuantity;    // "FUEL TANK RIGHT AUX QUANTITY", "gallons");  //Payload format, used for Refuel
        public int FuelTankRightTipQuantity;    // "FUEL TANK RIGHT TIP QUANTITY", "gallons");  //Payload format, used for Refuel
        public int FuelTankExternal1Quantity;   // "FUEL TANK EXTERNAL1 QUANTITY", "gallons");  //Payload format, used for Refuel
        public int FuelTankExternal2Quantity;   // "FUEL TANK EXTERNAL2 QUANTITY", "gallons");  //Payload format, used for Refuel
        public double FuelTankCenterLevel;      // "FUEL TANK CENTER LEVEL", "Percentage"),
        public double FuelTankCenter2Level;     // "FUEL TANK CENTER2 LEVEL", "Percentage"),
        public double FuelTankCenter3Level;     // "FUEL TANK CENTER3 LEVEL", "Percentage"),
        public double FuelTankLeftMainLevel;    // "FUEL TANK LEFT MAIN LEVEL", "Percentage"),
        public double FuelTankLeftAuxLevel;     // "FUEL TANK LEFT AUX LEVEL", "Percentage"),
        public double FuelTankLeftTipLevel;     // "FUEL TANK LEFT TIP LEVEL", "Percentage"),
        public double FuelTankRightMainLevel;   // "FUEL TANK RIGHT MAIN LEVEL", "Percentage"),
        public double FuelTankRightAuxLevel;    // "FUEL TANK RIGHT AUX LEVEL", "Percentage"),
        public double FuelTankRightTipLevel;    // "FUEL TANK RIGHT TIP LEVEL", "Percentage"),
        public double FuelTankExternal1Level;   // "FUEL TANK EXTERNAL1 LEVEL", "Percentage"),
        public double FuelTankExternal2Level;   // "FUEL TANK EXTERNAL2 LEVEL", "Percentage"),
        public double RecipEngFuelFlow1;        // "RECIP ENG FUEL FLOW:1", "gallons per hour"),
        public double RecipEngFuelFlow2;        // "RECIP ENG FUEL FLOW:2", "gallons per hour"),
        public double RecipEngFuelFlow3;        // "RECIP ENG FUEL FLOW:3", "gallons per hour"),
        public double RecipEngFuelFlow4;        // "RECIP ENG FUEL FLOW:4", "gallons per hour"),
        /// <summary>
        /// ParkingBrake and ParkingBrake2020 both hold parking brake state with different types.
        /// The uint one reads the 2020 indicator variable.
        /// </summary>
        public bool ParkingBrake;               // "BRAKE PARKING POSITION", "bool",
        public double Tas;                      // "AIRSPEED TRUE", "knots",
        /// <summary>
        /// Vs is in feet per second and Vs2020 is in feet per minute. A climb of 10 ft/s gives Vs =
        /// 10 and Vs2020 = 600.
        /// </summary>
        public double Vs;                       // "VERTICAL SPEED", "feet per second",            //IMU Error
        public double IAS;                      // "AIRSPEED INDICATED", "knots",
        public double FlapPercent;              // "TRAILING EDGE FLAPS LEFT PERCENT", "percent",   //IMU Error
        public double GearPercent;              // "GEAR POSITION", "percent",                      //IMU Error
        public double Vs2020;                   // "VERTICAL SPEED", "feet per minute",             //IMU Error; Not using feet per second anymore
        public uint ParkingBrake2020;           // "BRAKE PARKING INDICATOR", "Bool", SimConnect missed this before FS2020
        public double GForce;                   // "G FORCE", "G Force"             
        public double EngRpm1;                   // "ENG RPM:1",  "Rpm"
        public double EngRpm2;                   // "ENG RPM:2",  "Rpm"
        public double EngRpm3;                   // "ENG RPM:3",  "Rpm"
        public double EngRpm4;                   // "ENG RPM:4",  "Rpm"
        public double FlapsLeftPercent;          // "TRAILING EDGE FLAPS LEFT PERCENT", "percent",   //IMU OK
    };

    /// <summary>
    /// Traffic message structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TrafficInjectionData
    {
        public double Latitude;        // Degrees
        public double Longitude;       // Degrees
        public double Altitude;        // Feet
        public double Pitch;           // Degrees
        public double Bank;            // Degrees
        public double Heading;         // Degrees
        public double VelocityWorldX;  // Feet/sec East-West
        public double VelocityWorldY;  // Feet/sec Vertical
        public double VelocityWorldZ;  // Feet/sec North-South
        public double GroundVelocity;  // Knots
        /// <summary>
        /// Int rather than bool, with 0 meaning airborne and 1 meaning on ground. Other values have
        /// no defined meaning.
        /// </summary>
        public int OnGround;           // 0 = airborne, 1 = on ground
    }

    /// <summary>
    /// Position  message  structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PositionData
    {
        public double Latitude;           // "PLANE LATITUDE", "degrees latitude"),
        public double Longitude;          // "PLANE LONGITUDE", "degrees longitude"),
        public double Altitude;           // "PLANE ALTITUDE", "meters", //IMU Error
        public double Pitch;              // "PLANE PITCH DEGREES", "radians", //IMU Error
        public double Bank;               // "PLANE BANK DEGREES", "radians", //IMU Error
        public double Heading;            // "PLANE HEADING DEGREES TRUE", "radians", //IMU Error
        public double Speed;              //TAS            
    }

    /// <summary>
    /// Traffic velocity message structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TrafficVelocityData
    {
        public double VelocityWorldX;  // Feet/sec East-West
        public double VelocityWorldZ;  // Feet/sec North-South
        public double GroundVelocity;  // Knots
    }

    /// <summary>
    /// Structure pour Weather
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MetarData
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string metar;
    }

    /// <summary>
    /// Structure pour Sim
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StSim
    {
        public double ZuluTime;                     // "ZULU TIME", "seconds",
        public int ZuluDayOfMonth;                  // "ZULU DAY OF MONTH", "number",
        public int ZuluMonthOfYear;                 // "ZULU MONTH OF YEAR", "number",
        public int ZuluYear;                        // "ZULU YEAR", "number",
        public double LocalTime;                    // "LOCAL TIME", "seconds",
        public double TimeZoneOffset;               // "TIME ZONE OFFSET","hours"
        /// <summary>
        /// This field is an int, while StSimRate reads the same variable as a short.
        /// </summary>
        public int SimulationRate;                  // "SIMULATION RATE", "number",

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string PlaneName;                    // "TITLE", "STRING", PlaneName
        public double MaxGForce;                    // "MAX G FORCE", "G Force",
        public double MinGForce;                    // "MIN G FORCE", "G Force",
        public int SurfaceType;                     // "SURFACE TYPE", "number",
        public bool SimOnGround;                    // "SIM ON GROUND", "bool",         //+
        public int PayloadStationCount;             // "PAYLOAD STATION COUNT", "number"
        public double EmptyWeight;                  // "EMPTY WEIGHT", "kilograms"
        public double TotalWeight;                  // "TOTAL WEIGHT", "kilograms"
        public double FuelTotalQuantityWeight;      // "FUEL TOTAL QUANTITY WEIGHT", "pounds"
        public int NumFuelSelectors;                // "FUEL NUM TANK SELECTORS", "number"
        public int NumberOfEngines;                 // "NUMBER OF ENGINES", "number"
        public double FuelTotalCapacity;            // "FUEL TOTAL CAPACITY", "gallons"
        public bool UnlimitedFuel;                  // "UNLIMITED FUEL", "Bool"
        public double FuelWeightPerGallon;          // "FUEL WEIGHT PER GALLON", "Pounds"
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AtcModel;                     // "ATC MODEL", "string"
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AtcType;                      // "ATC TYPE", "string"
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AtcId;                        // "ATC ID", "string"
        public double DesignSpeedVC;                // "DESIGN SPEED VC", "knots"
        public double DesignSpeedVS0;               // "DESIGN SPEED VS0", "knots"
        public double DesignSpeedVS1;               // "DESIGN SPEED VS1", "knots"
        public int EngineType;                      // "ENGINE TYPE", "enum"
        public int EstimatedFuelFlow;               // "ESTIMATED FUEL FLOW", "pounds per hour")
        public int FuelTankCenterCapacity;          // "FUEL TANK CENTER CAPACITY", "gallons")
        public int FuelTankCenter2Capacity;         // "FUEL TANK CENTER2 CAPACITY", "gallons")
        public int FuelTankCenter3Capacity;         // "FUEL TANK CENTER3 CAPACITY", "gallons")
        public int FuelTankLeftMainCapacity;        // "FUEL TANK LEFT MAIN CAPACITY", "gallons")
        public int FuelTankLeftAuxCapacity;         // "FUEL TANK LEFT AUX CAPACITY", "gallons")
        public int FuelTankLeftTipCapacity;         // "FUEL TANK LEFT TIP CAPACITY", "gallons")
        public int FuelTankRightMainCapacity;       // "FUEL TANK RIGHT MAIN CAPACITY", "gallons")
        public int FuelTankRightAuxCapacity;        // "FUEL TANK RIGHT AUX CAPACITY", "gallons")
        public int FuelTankRightTipCapacity;        // "FUEL TANK RIGHT TIP CAPACITY", "gallons")      
        public int FuelTankExternal1Capacity;       // "FUEL TANK EXTERNAL1 CAPACITY", "gallons")
        public int FuelTankExternal2Capacity;       // "FUEL TANK EXTERNAL2 CAPACITY", "gallons")
        public int MaxGrossWeight;                  // "MAX GROSS WEIGHT", "kilograms")
        public bool FlapSpeedExeceeded;             // "FLAP SPEED EXCEEDED", "bool" IMU Error.
        public bool GearSpeedExeceeded;             // "GEAR SPEED EXCEEDED", "bool" IMU Error. ?
        public int CrashFlag;                       // "CRASH FLAG", "Enum"
        public bool isSlewActive;                    // "IS SLEW ACTIVE":"Bool"
        public bool isGearRetractable;               //"IS GEAR RETRACTABLE","Bool"
    };

    /// <summary>
    /// Structure pour Tick1hz
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StSimRate
    {
        public short SimulationRate;                  // "SIMULATION RATE", short (int16),
    }

    /// <summary>
    /// Used when retrieving data for schedule
    /// </summary>
    public struct stSIMCONNECTRECVEVENT
    {
        float fFrameRate;// frame rate, in frames per second
        float fSimSpeed; // simulation speed ("Slew" must be active to change this, but no longer DOES anything in FS X!)
    }

    /// <summary>
    /// The twenty indexed aircraft exits, "Exit Type:n" or "Exit Open:n", one double each.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ExitDataStruct
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public double[] Exits;
    }

    /// <summary>
    /// This struct has no Pack attribute, so the default alignment applies. Field order still sets
    /// its layout.
    /// </summary>
    public struct RefreshDataStruct
    {
        public double trueHeading;
        public uint pushbackState;
        public bool parkingBrakeState;
    }

    #endregion Structures
}
