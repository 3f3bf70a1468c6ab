/*
 * Mirrors the flight simulator's state through the FSUIPC client library. Each Offset field names
 * a simulator address, and most carry a group name; FSUIPCConnection.Process exchanges one group,
 * or all ungrouped offsets when no name is given, and the fields and properties here hold the
 * converted results. Connect opens the link. GetAircraftStatusFromSim, or its alias GetSimStatus,
 * then walks a fixed sequence: the ungrouped offsets, then the AircraftType, WritePos, Payloads,
 * FlapsLevel, Mixture and Weather groups, turning raw fixed-point values into knots, feet, degrees
 * and fractions. GetAircraftTypeFromSim and ComputeFuelTotalGallons read offset values without
 * processing them, so they rely on groups processed earlier in that sequence. Most write methods
 * set their own grouped offsets and process only that group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FSUIPC;
using System.Collections;
using System.IO;
using PrilaVex;

namespace CFSUIPC
{
    /// <summary>
    /// One instance holds a single snapshot. Between reads every field keeps its last value, and a
    /// read that throws part-way leaves the fields set before the failure updated and the rest
    /// unchanged.
    /// </summary>
    public class FSUIPCData
    {
        /// <summary>
        /// Set by GetWeather as the raw visibility value divided by 100 in integer arithmetic, so a
        /// raw 1599 gives 15.
        /// </summary>
        public short Visibility;
        /// <summary>
        /// Raw value divided by 256 with integer division, which truncates toward zero: raw 3840
        /// gives 15, and raw -300 gives -1.
        /// </summary>
        public short Oat;
        public short Temperature;
        /// <summary>
        /// Raw value divided by 16.0, so a raw 16208 gives 1013.0; KohlsmanMb uses the same scaling
        /// on its own offset.
        /// </summary>
        public double Pressure;
        public double KohlsmanMb;
        /// <summary>
        /// Always from 0 to 359 after GetWeather folds negative raw headings up by 360.
        /// </summary>
        public short WindDirection;
        /// <summary>
        /// Copied unscaled from the raw offset, as are the two precipitation fields.
        /// </summary>
        public short WindSpeed;
        public short PrecipitationRate;        
        public short PrecipitationType;

        FsLatLonQuadrilateral _runwayQuad;
       

        #region Private Members

        AITrafficServices _AI;

        string _statusDisplay;
        short _paused;
        short _simulationRate;

        short _altimeterSetting;
        short _internationalUnits;
        bool _planeOnGround;
        bool _stallWarning;
        bool _overspeedWarning;
        bool _apMasterSwitch;
        int _verticalSpeed;
        double _verticalSpeedAtTouchdown;
        int _pitch;
        int _bank;
        int _altimeterAltitude;
        double _agl;
        double _gForce;
        double _totalVelocity;
        double _pressureAltitude;
        double _longitude;
        double _latitude;
        double _altitude;
        double _radioAltitude;
        double _compass;
        double _airspeedKnots;
        double _distanceFromDestination;
        double _bearingToDestination;
        bool _planeOnRunway;
        DateTime _fsTime;
        DateTime _fsZuluTime;
        Boolean _isConnected;
        Boolean _hasCrashed;
        string _aircraftName;
        string _aircraftType;

        string _payLoadDisplay;
        short _transponder;

        #endregion

        #region Membres Ouverts depuis Aircraft.cfg

        public short SimulatorVersion;
        public int EmptyWeight;
        public int MaximumGrossWeight;
        public int EstimatedCruiseFF;
        /// <summary>
        /// Computed by ComputeFuelTotalGallons as the sum of each tank's level fraction times its
        /// capacity, not copied from a single offset.
        /// </summary>
        public double FuelTotalGallons;
        /// <summary>
        /// Total capacity times the per-engine-type weight factor, divided by EstimatedCruiseFF; a
        /// zero cruise flow gives Infinity, or NaN when the capacity is also zero, because the
        /// division is done in double.
        /// </summary>
        public double MaximumRange;
        public double DesignSpeedVS0;
        public double DesignSpeedVS1;
        public double DesignSpeedVC;
        /// <summary>
        /// Raw fuel-flow doubles copied on each status read; EnginesAreOff compares each against 1.
        /// </summary>
        public double Eng1FF;
        public double Eng2FF;
        public double Eng3FF;
        public double Eng4FF;

        public double LoadedWeight;
        /// <summary>
        /// Raw weight divided by 256 and rounded by ConvertWeight.
        /// </summary>
        public int ZeroFuelWeight;
        public int FuelTotalWeight;
        /// <summary>
        /// Sum of the eleven tank capacities read in GetAircraftTypeFromSim.
        /// </summary>
        public double FuelTotalCapacity;
        public byte FuelIsUnlimited;
        public short FuelWeight;

        /// <summary>
        /// Each level field is a fraction of its tank: the raw value divided by 2^23, so a raw
        /// 8388608 reads as 1.0 and a raw 4194304 as 0.5.
        /// </summary>
        public int FuelCentreCapacity;
        public double FuelCentreLevel;
        public int FuelCentreCapacity2;
        public double FuelCentreLevel2;
        public int FuelCentreCapacity3;
        public double FuelCentreLevel3;
        public int FuelExternalCapacity1;
        public double FuelExternalLevel1;
        public int FuelExternalCapacity2;
        public double FuelExternalLevel2;
        public int FuelLeftAuxCapacity;
        public double FuelLeftAuxLevel;
        public int FuelLeftMainCapacity;
        public double FuelLeftMainLevel;
        public int FuelLeftTipCapacity;
        public double FuelLeftTipLevel;
        public int FuelRightAuxCapacity;
        public double FuelRightAuxLevel;
        public int FuelRightMainCapacity;
        public double FuelRightMainLevel;
        public int FuelRightTipCapacity;
        public double FuelRightTipLevel;

        /// <summary>
        /// Estimated in GetAircraftTypeFromSim from the spare weight divided by 225, and capped at
        /// 400.
        /// </summary>
        public int Seats;
        /// <summary>
        /// Set to 0 only when EngineType is 0; any other engine type gives 1.
        /// </summary>
        public int FuelType;// 0 for avgas , 1 for jetfuel
        /// <summary>
        /// When true, each status read holds engine 1 mixture at or above
        /// _failureMinMixtureEngine1Value and writes that floor back to the simulator.
        /// </summary>
        private bool _failureMinMixtureEngine1;//  default false
        /// <summary>
        /// A fraction on the same scale as MixtureLevelEngine1; the raw value written is this times
        /// 16384, so 0.25 becomes 4096.
        /// </summary>
        private double _failureMinMixtureEngine1Value;
        public bool ParkingBrake;




        #endregion



        #region Public Members

        public double GearPercent;
        /// <summary>
        /// Radio altitude captured on each status read while the ground flag is 1. Agl subtracts
        /// it, so Agl is 0 on the ground and, once airborne, measures height above the last ground
        /// reading.
        /// </summary>
        public double planeDatum;
        /// <summary>
        /// Only overwritten when the version string read is non-empty, so an empty read keeps the
        /// previous text.
        /// </summary>
        public string XUIPCVersion;
        public bool ToPause;
        public bool isGearRetractable;


        public double Agl
        {
            get
            {
                return _agl;
            }
            set
            {
                    _agl = value;                
            }
        }

        /// <summary>
        /// Path read from the simulator on each status read; SearchValueInACF opens this file.
        /// </summary>
        public string AircraftAIRFile
        {
            get;
            private set;
        }


        public string AircraftName
        {
            get
            {
                return _aircraftName;
            }
            set
            {
                _aircraftName = value;
            }
        }


        public string AircraftType
        {
            get
            {
                return _aircraftType;
            }
            set
            {
                _aircraftType = value;
            }
        }




        public double AirspeedKnots
        {
            get
            {
                return _airspeedKnots;
            }
            set
            {                    
                if (_airspeedKnots != value)
                {
                    _airspeedKnots = value;
               
                }
            }
        }


       

        public int AltimeterAltitude
        {
            get
            {
                return _altimeterAltitude;
            }
            set
            {
               
                _altimeterAltitude = value;
               
            }
        }



        public short AltimeterSetting
        {
            get
            {
                return _altimeterSetting;
            }
            set
            {
                    _altimeterSetting = value;
                
            }
        }


        public double Altitude
        {
            get
            {
                return _altitude;
            }
            set
            {                    
                if (_altitude != value)
                {
                    _altitude = value;
                   
                }
            }
        }

        public bool ApMasterSwitch
            {
            get
            {
                return _apMasterSwitch;
            }
            set
            {
              
                _apMasterSwitch = value;
               
            }
        }

        public int Bank
        {
            get
            {
                return _bank;
            }
            set
            {
              
                _bank = value;
               
            }
        }

        public double BearingToDestination
        {
            get
            {
                return _bearingToDestination;
            }
            set
            {                    
                if (_bearingToDestination != value)
                {
                    _bearingToDestination = value;                   
                }
            }
        }

        public double Compass
        {
            get
            {
                return _compass;
            }
            set
            {
                
                if (_compass != value)
                {
                    _compass = value;
                }
            }
        }

        public double DistanceFromDestination
        {
            get
            {
                return _distanceFromDestination;
            }
            set
            {                    
                if (_distanceFromDestination != value)
                {
                    _distanceFromDestination = value;
                   
                }
            }
        }




        /// <summary>
        /// True only when all four fuel flows are below 1. Flows of 0.5 on every engine count as
        /// off, while 1.0 on any one engine counts as running.
        /// </summary>
        public bool EnginesAreOff
        {
            get
            {
                if (Eng1FF >= 1 || Eng2FF >= 1 || Eng3FF >= 1 || Eng4FF >= 1)
                    return false;
                return true;
            }
        }

        public byte EngineType { get; set; }

        public double FlapsLevel { get; set; }

        public DateTime FSTime
        {
            get
            {
                return _fsTime;
            }
            set
            {                   
                if (_fsTime != value)
                {
                    _fsTime = value;
                }
            }
        }

        public DateTime FSZuluTime
        {
            get
            {
                return _fsZuluTime;
            }
            set
            {               
                if (_fsZuluTime != value)
                {
                    _fsZuluTime = value;
                }
            }
        }


        public double GForce
        {
            get
            {
                return _gForce;
            }
            set
            {
                    _gForce = value;
            }
        }

        public double GroundSpeedKnots { get; set; }

        public bool HasCrashed
        {
            get
            {
                return _hasCrashed;
            }
            set
            {                   
                if (_hasCrashed != value)
                {
                    _hasCrashed = value;
                }
            }
        }

        public short InternationalUnits
        {
            get
            {
                return _internationalUnits;
            }
            set
            {                   
                _internationalUnits = value;
            }
        }

        public Boolean IsConnected
        {
            get
            {
                return _isConnected;
            }
            set
            {                    
                if (_isConnected != value)
                {
                    _isConnected = value;
                }
            }
        }

        public double Latitude
        {
            get
            {
                return _latitude;
            }
            set
            {                  
                if (_latitude != value)
                {
                    _latitude = value;
                }
            }
        }





        public double Longitude
        {
            get
            {
                return _longitude;
            }
            set
            {                    
                if (_longitude != value)
                {
                    _longitude = value;
                }
            }
        }

        public double MixtureLevelEngine1 { get; set; }

        public int NumberOfEngines { get; set; }

        public bool OverspeedWarning
        {
            get
            {
                return _overspeedWarning;
            }
            set
            {
                _overspeedWarning = value;
            }
        }

        public short Paused
        {
            get
            {
                return _paused;
            }
            set
            {
                _paused = value;
            }
        }

        public string PayLoadDisplay
        {
            get
            {
                return _payLoadDisplay;
            }
            set
            {                   
                if (_payLoadDisplay != value)
                {
                    _payLoadDisplay = value;
                }
            }
        }

        public int Pitch
        {
            get
            {
                return _pitch;
            }
            set
            {
                   
                _pitch = value;
                   
            }
        }

        public bool PlaneOnGround
        {
            get
            {
                return _planeOnGround;
            }
            set
            {
                _planeOnGround = value;
            }
        }

        public bool PlaneOnRunway
        {
            get
            {
                return _planeOnRunway;
            }
            set
            {                    
                if (_planeOnRunway != value)
                {
                    _planeOnRunway = value;
                }
            }
        }

        public double PressureAltitude
        {
            get
            {
                return _pressureAltitude;
            }
            set
            {
                    _pressureAltitude = value;
                    
            }
        }

        public double RadioAltitude
        {
            get
            {
                return _radioAltitude;
            }
            set
            {                    
                if (_radioAltitude != value)
                {
                    _radioAltitude = value;
                }
            }
        }

        /// <summary>
        /// Formats the raw short as four hex digits, one digit per 4-bit group, so a raw 0x7000
        /// reads as "7000".
        /// </summary>
        public string Transponder
        {
            get
            {
           
                return _transponder.ToString("X4");
            }
            set
            {

            }
        }

        public short SimulationRate
        {
            get
            {
                return _simulationRate;
            }
            set
            {
               
                _simulationRate = value;
               
            }
        }

        public bool Slew { get; set; }

        public bool StallWarning
        {
            get
            {
                return _stallWarning;
            }
            set
            {
                _stallWarning = value;
            }
        }

        public string StatusDisplay
        {
            get
            {
                return _statusDisplay;
            }
            set
            {
                    _statusDisplay = value;
            }
        }

        public double TotalVelocity
        {
            get
            {
                return _totalVelocity;
            }
            set
            {
                _totalVelocity = value;
            }
        }

        public double TrueAirspeed { get; set; }

        public int VerticalSpeed
        {
            get
            {
                return _verticalSpeed;
            }
            set
            {
                _verticalSpeed = value;
            }
        }

        /// <summary>
        /// Raw value divided by 256.0, so a raw 512 gives 2.0.
        /// </summary>
        public double VerticalSpeedAtTouchdown
        {
            get
            {
                return _verticalSpeedAtTouchdown;
            }
            set
            {
                _verticalSpeedAtTouchdown = value;
            }
        }

        #endregion

        #region offsets Definition to write and Read

      
        private Offset<int> initialPositionWithAirspeed = new Offset<int>(0x558);
        private Offset<int> trueAirspeed = new Offset<int>(0x2B8); //true airspeed
        private Offset<int> indicatedAirspeed = new Offset<int>(0x2BC);//Airspeed indicated: KNOTS * 128
        private Offset<int> groundSpeed = new Offset<int>(0x2B4);// groundspeed / 65536 * 3600 * 0.000539957 to convert in knots
        private Offset<int> groundAltitude = new Offset<int>(0x20);
        private Offset<short> crashed = new Offset<short>(0x840); // detect crashed
        private Offset<short> pausestate = new Offset<short>(0x264); // verify if MSFS is on Pause
        private Offset<short> simulationRate = new Offset<short>(0xc1a); // read and write the Simulation time acceeleration
        private Offset<int> apMasterSwitch = new Offset<int>(0x7bc); //autopilot
        private Offset<int> verticalSpeed = new Offset<int>(0x2c8); //vertical speed
        private Offset<int> pitch = new Offset<int>(0x578);//aircraft Pitch up/down
        private Offset<int> bank = new Offset<int>(0x57c);//aircraft bank rigt/left
        private Offset<int> altimeterAltitude = new Offset<int>(0x3324); //altimeter  altitude
        private Offset<double> gForce = new Offset<double>(0x1140);//Double gforce
        private Offset<double> totalVelocity = new Offset<double>(0x34c8); //total airspeed m/s
        private Offset<double> pressureAltitude = new Offset<double>(0x34B0); //pressure altitude m
        private Offset<short> altimeterSetting = new Offset<short>(0x330);//altimeter setting 0x330
        private Offset<int> verticalSpeedAtTouchdown = new Offset<int>(0x30C); //#V/S at Touchdown x 256
        private Offset<short> planeOnGround = new Offset<short>(0x366);//OnGround
        private Offset<byte> stallWarning = new Offset<byte>(0x36c);//stall warning
        private Offset<byte> overspeedWarning = new Offset<byte>(0x36d);//overspeed warning
        private Offset<short> internationalUnits = new Offset<short>(0xc18);//units type (English/International)
        private Offset<double> eng1FF = new Offset<double>(0x918); //engines fuel flow
        private Offset<double> eng2FF = new Offset<double>(0x9B0);//engines fuel flow
        private Offset<double> eng3FF = new Offset<double>(0xA48);//engines fuel flow
        private Offset<double> eng4FF = new Offset<double>(0xAE0);//engines fuel flow
        private Offset<int> avionics = new Offset<int>(0x2e80);
        private Offset<short> transponder = new Offset<short>(0x354); // transponder
        /// <summary>
        /// The status read uses this 10-byte block as follows: byte 0 holds the hour, byte 1 the
        /// minute, byte 2 the second, bytes 6-7 the day of year and bytes 8-9 the year.
        /// </summary>
        private Offset<byte[]> fsLocalDateTime = new Offset<byte[]>(0x238, 10);// 10 first Bytes received from the local DateTime.
        /// <summary>
        /// Starts 3 bytes after the local block, so index 3 here is the same address as index 6
        /// there; WriteDate builds its array on that basis.
        /// </summary>
        private Offset<byte[]> fsZuluDateTime = new Offset<byte[]>("ZuluTime", 0x23B, 10);// 10 first Bytes received from the Zulu DateTime.
        private Offset<string> aircraftType = new Offset<string>(0x3160, 24); //chain of 24  aicraft type @ 3160
        private Offset<string> aircraftAIRfile = new Offset<string>(0x3c00, 256);// chain of 256 aircraft file name
        private Offset<short> changedAIRfile = new Offset<short>(0x32FC); // detect change of aircraft.air file
        private Offset<string> aircraftName = new Offset<string>(0x3d00, 256);
        private Offset<short> simulatorVersion = new Offset<short>(0x3308);
        private Offset<BitArray> lights = new Offset<BitArray>(0xD0C, 2);
        private Offset<double> compass = new Offset<double>(0x2cc);
        private Offset<short> com2bcd = new Offset<short>(0x3118);

        /// <summary>
        /// Same addresses as airplaneLatitude and airplaneLongitude in the WritePos group. These
        /// are read with the ungrouped offsets and converted by FsLatitude and FsLongitude.
        /// </summary>
        private Offset<long> playerLatitude = new Offset<long>(0x560);
        private Offset<long> playerLongitude = new Offset<long>(0x568);
        private Offset<short> onGround = new Offset<short>(0x366);
        private Offset<short> magVar = new Offset<short>(0x2A0);//magnetic variation Short (Math.pow(360/65536)
        private Offset<short> slewMode = new Offset<short>(0x5dc);

        /// <summary>
        /// SendFSControl stores a control id here and then processes the ungrouped offsets to send
        /// it.
        /// </summary>
        private Offset<int> sendControl = new Offset<int>(0x3110, true);// Send keyboard control
        private Offset<byte> zmin = new Offset<byte>(0x23C);
        private Offset<byte> zhour = new Offset<byte>(0x23B);
        private Offset<byte> second = new Offset<byte>(0x23a);
        private Offset<uint> radioAltitude = new Offset<uint>(0x31E4);// radioaltitude in meters units: unsigned 16.16 fixed point m

        /// <summary>
        /// The FlapsLevel group also holds the gear position, parking brake and retractable-gear
        /// offsets, so one Process("FlapsLevel") refreshes all four.
        /// </summary>
        private Offset<int> FlapsLevelOffset = new Offset<int>("FlapsLevel", 0xBdc);
        private Offset<int> gearPercent = new Offset<int>("FlapsLevel", 0xBe8);
        private Offset<short> parkingBrake = new Offset<short>("FlapsLevel", 0xbc8);
        private Offset<int> isgearRetractable = new Offset<int>("FlapsLevel", 0x60c);

        /// <summary>
        /// The AircraftType group is processed inside GetAircraftStatusFromSim.
        /// GetAircraftTypeFromSim and ComputeFuelTotalGallons only read these values, so they see
        /// whatever that call last fetched.
        /// </summary>
        private Offset<byte> engineType = new Offset<byte>("AircraftType", 0x609);//byte
        private Offset<short> numberOfEngines = new Offset<short>("AircraftType", 0xAEC);//Short
        private Offset<double> designSpeedVS0 = new Offset<double>("AircraftType", 0x538);
        private Offset<double> designSpeedVS1 = new Offset<double>("AircraftType", 0x540);
        private Offset<double> designSpeedVC = new Offset<double>("AircraftType", 0x548);
        private Offset<int> maximumGrossWeight = new Offset<int>("AircraftType", 0x1334);
        private Offset<int> emptyWeight = new Offset<int>("AircraftType", 0x1330);
        private Offset<int> estimatedCruiseFF = new Offset<int>("AircraftType", 0x1270);//Int
        private Offset<int> fuelTotalCapacity = new Offset<int>("AircraftType", 0x1240);
        private Offset<int> fuelCentreCapacity = new Offset<int>("AircraftType", 0xB78);//int
        private Offset<int> fuelCentreCapacity2 = new Offset<int>("AircraftType", 0x1248); // AircraftType int
        private Offset<int> fuelCentreCapacity3 = new Offset<int>("AircraftType", 0x1250); //AircraftType int
        private Offset<int> fuelExternalCapacity2 = new Offset<int>("AircraftType", 0x1260);       
        private Offset<int> fuelLeftMainCapacity = new Offset<int>("AircraftType", 0xB80);
        private Offset<int> fuelExternalCapacity1 = new Offset<int>("AircraftType", 0x1258);
        private Offset<int> fuelLeftAuxCapacity = new Offset<int>("AircraftType", 0xB88);
        private Offset<int> fuelLeftTipCapacity = new Offset<int>("AircraftType", 0xB90);
        private Offset<int> fuelRightAuxCapacity = new Offset<int>("AircraftType", 0xba0);
        private Offset<int> fuelRightMainCapacity = new Offset<int>("AircraftType", 0xb98); 
        private Offset<int> fuelRightTipCapacity = new Offset<int>("AircraftType", 0xba8);
        

        
        /// <summary>
        /// One slot per payload station, indices 0 to 59; WritePayload creates each offset the
        /// first time its station is written, and a station outside that range throws
        /// IndexOutOfRangeException.
        /// </summary>
        private Offset<double>[] payloadStationsToWrite = new Offset<double>[60];// 60 possibilties

        /// <summary>
        /// The Payloads group holds the station count, the raw station block, the weights and the
        /// tank levels. WriteFuelLevel writes the levels through this same group.
        /// </summary>
        private Offset<int> payloadsCount = new Offset<int>("Payloads", 0x13FC);// sim number of payloads
        /// <summary>
        /// 2928 bytes is 61 blocks of 48 bytes; GetPayloadsFromSim's length check lets this buffer
        /// describe at most 60 stations.
        /// </summary>
        private Offset<byte[]> payloadStations = new Offset<byte[]>("Payloads", 0x1400, 2928);
        private Offset<double> loadedWeight = new Offset<double>("Payloads", 0x30c0);
        private Offset<int> zeroFuelWeight = new Offset<int>("Payloads", 0x3BFC);
        private Offset<int> fuelTotalGallons = new Offset<int>("Payloads", 0x1264);
        private Offset<int> fuelTotalWeight = new Offset<int>("Payloads", 0x126c);//Int
        private Offset<byte> fuelIsUnlimited = new Offset<byte>("Payloads", 0x123f);//sim unlimited fuel
        private Offset<short> fuelWeight = new Offset<short>("Payloads", 0xAF4);
        private Offset<int> fuelCentreLevel = new Offset<int>("Payloads", 0xB74);//Int
        private Offset<int> fuelCentreLevel2 = new Offset<int>("Payloads", 0x1244);//Int
        private Offset<int> fuelCentreLevel3 = new Offset<int>("Payloads", 0x124C);//Int
        private Offset<int> fuelExternalLevel1 = new Offset<int>("Payloads", 0x1254);
        private Offset<int> fuelExternalLevel2 = new Offset<int>("Payloads", 0x125C);
        private Offset<int> fuelLeftAuxLevel = new Offset<int>("Payloads", 0xB84);//Int
        private Offset<int> fuelLeftMainLevel = new Offset<int>("Payloads", 0xB7C);//Int
        private Offset<int> fuelLeftTipLevel = new Offset<int>("Payloads", 0xb8c);//Int
        private Offset<int> fuelRightAuxLevel = new Offset<int>("Payloads", 0xB9C);//Int
        private Offset<int> fuelRightMainLevel = new Offset<int>("Payloads", 0xB94);//Int
        private Offset<int> fuelRightTipLevel = new Offset<int>("Payloads", 0xBA4);//Int

        /// <summary>
        /// The WritePos group is read during each status read, which is where Altitude comes from,
        /// and written by WritePosition.
        /// </summary>
        private Offset<int> airplaneAirSpeed = new Offset<int>("WritePos", 0x558);
        private Offset<int> airplaneOnGround = new Offset<int>("WritePos", 0x55C);
        private Offset<long> airplaneLatitude = new Offset<long>("WritePos", 0x560);
        private Offset<long> airplaneLongitude = new Offset<long>("WritePos", 0x568);
        private Offset<long> airplaneAltitude1 = new Offset<long>("WritePos", 0x570);
        private Offset<int> airplanePitch = new Offset<int>("WritePos", 0x578);
        private Offset<int> airplaneBank = new Offset<int>("WritePos", 0x57C);
        private Offset<int> airplaneHeading = new Offset<int>("WritePos", 0x580);
        private Offset<short> slewVerticalRate = new Offset<short>("WritePos", 0x5E8);

        

        #endregion

        #region Offsets to write

        // Write Message on FS
        private Offset<string> MessageTextAreaOffset = new Offset<string>("TextArea", 0x3380, 128,true);
        /// <summary>
        /// Number of seconds WriteMessage asks the simulator to show the text.
        /// </summary>
        private Offset<short> MessageTextAreaDisplayOffset = new Offset<short>("TextArea", 0x32FA, true);

        // Load a flight file
        private Offset<string> LoadFlightOffset = new Offset<string>("LoadFlight", 0x3F04, 252, true);
        private Offset<short> LoadFlightCommand = new Offset<short>("LoadFlight", 0x3F00);

        readonly int REFRESH_SCENERY = 0x1001A;

        //create failures
        private Offset<byte> FailureFlaps = new Offset<byte>("FailureFlaps", 0x32F8, true);

        //Mixture offset to write
        private Offset<short> MixtureOffsetEngine1 = new Offset<short>("Mixture", 0x890);
        #endregion

        /// <summary>
        /// Eight-character string in the ungrouped set, so it is refreshed by the first Process
        /// call of each status read.
        /// </summary>
        private Offset<string> xUIPCVersion = new Offset<string>(0x6F03, 8);
        private Offset<short> setPause = new Offset<short>("SetPause", 0x262, true);

        //Metar      
        private Offset<string> setMetar = new Offset<string>("Metar", 0xB000, 4096, true);

        //weather Not Metar
        
        private Offset<short> visibility = new Offset<short>("Weather", 0xE8A);
        /// <summary>
        /// Every offset in the Weather group is refreshed by one Process("Weather") in GetWeather.
        /// </summary>
        private Offset<short> oat = new Offset<short>("Weather", 0xE8C);
        private Offset<short> windspeed = new Offset<short>("Weather", 0xE90);
        private Offset<short> winddirection = new Offset<short>("Weather", 0xe92);
        private Offset<short> temperature = new Offset<short>("Weather", 0xEC0);
        private Offset<short> pressure = new Offset<short>("Weather", 0xEC6);
        private Offset<short> kohlsman = new Offset<short>("Weather", 0x330);
        private Offset<short> precipitationrate = new Offset<short>("Weather", 0x4CB);
        private Offset<short> precipitationtype = new Offset<short>("Weather", 0x4CC);
        #region Constructor

        /// <summary>
        /// All offsets are created by the field initializers; nothing talks to the simulator until
        /// Connect.
        /// </summary>
        public FSUIPCData()
    {
          
    }
        #endregion
  /// <summary>
  /// Multiplies each level fraction by that tank's raw capacity, as last fetched with the
  /// AircraftType group. For example, left main capacity 50 at level 0.5 adds 25, right main
  /// capacity 50 at level 1.0 adds 50, and empty tanks add 0.
  /// </summary>
  public double ComputeFuelTotalGallons()
    {
            return FuelCentreLevel * fuelCentreCapacity.Value + FuelCentreLevel2 * fuelCentreCapacity2.Value + FuelCentreLevel3 * fuelCentreCapacity3.Value
                + FuelExternalLevel1 * fuelExternalCapacity1.Value + FuelExternalLevel2 * fuelExternalCapacity2.Value 
                + FuelLeftAuxLevel * fuelLeftAuxCapacity.Value + FuelLeftMainLevel * fuelLeftMainCapacity.Value + FuelLeftTipLevel * fuelLeftTipCapacity.Value
                + FuelRightAuxLevel * fuelRightAuxCapacity.Value + FuelRightMainLevel * fuelRightMainCapacity.Value + FuelRightTipLevel * fuelRightTipCapacity.Value;
            
        }
    #region Methods

        /// <summary>
        /// Opens the link only when not already marked connected, so repeated calls don't reopen
        /// it. If Open throws, the link is closed and the exception text goes to StatusDisplay; if
        /// Close also throws, that exception is swallowed and StatusDisplay keeps its old text. The
        /// return value is the final IsConnected.
        /// </summary>
        public bool Connect()
        {
            try
            {
                if (IsConnected == false)
                {
                    FSUIPCConnection.Open();
                }
                IsConnected = true;
                StatusDisplay = "Connected";
            }
            catch (Exception ex)
            {
                try
                {
                   FSUIPCConnection.Close();
                    IsConnected = false;
                    StatusDisplay = ex.Message;
                }
                catch (Exception)
                {

                }
            }
            return IsConnected;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer, halves to even, so 10 feet gives 3.048
        /// and then 3.
        /// </summary>
        int ConvertFeet2Metres(int feet)
        {
            return Convert.ToInt32(Convert.ToDouble(feet) / 3.2808398950131);
        }

        /// <summary>
        /// 100 metres gives 328.08, rounded to 328.
        /// </summary>
        private int ConvertMetres2Feet(int metres)
        {
            return Convert.ToInt32(Convert.ToDouble(metres) * 3.2808398950131);
        }

        /// <summary>
        /// The result is a double but holds whole feet, since it is rounded through
        /// Convert.ToInt32: 1.5 metres gives 4.92 and then 5.0.
        /// </summary>
        private double ConvertMetres2Feet(double metres)
        {
            return Convert.ToInt32(metres * 3.2808398950131);
        }


        /// <summary>
        /// Converts a sim weight scaled by 256
        /// </summary>
        /// <param name="weightFromSim">Binary sim weight</param>
        /// <returns>weight divided by 256</returns>
        private short ConvertWeight(short weightFromSim)
        {
            // Convert.ToInt16 rounds halves to even, so a raw 640 gives 2.5 and then 2.
            return (Convert.ToInt16(Convert.ToDouble(weightFromSim) / 256));
        }

        /// <summary>
        /// Same scaling for int weights: a raw 384000 gives 1500.
        /// </summary>
        private int ConvertWeight(int weightFromSim)
        {
                return Convert.ToInt32(Convert.ToDouble(weightFromSim) / 256);
        }
        /// <summary>
        /// Closes without checking IsConnected first.
        /// </summary>
        public void Disconnect()
        {
            FSUIPCConnection.Close();
            IsConnected = false;
            StatusDisplay = "Disconnected for simulator";
        }

        /// <summary>
        /// Processes its own group, so it can run outside the status read, though it still needs an
        /// open connection.
        /// </summary>
        public void GetWeather()
        {
            FSUIPCConnection.Process("Weather");
            Visibility = (short)(visibility.Value / 100);
            Oat = (short)(oat.Value / 256);
            Temperature = (short)(temperature.Value / 256);
            Pressure = pressure.Value / 16.0;
            KohlsmanMb = kohlsman.Value / 16.0;
            // The raw heading spans 65536 per full turn. The cast keeps the math in int, so a raw
            // 16384 gives 90, and a raw -16384 gives -90, which the next step turns into 270.
            WindDirection = (short)((short)winddirection.Value * 360 / 65536);
            if (winddirection.Value < 0 )
                WindDirection += 360;
            WindSpeed = (windspeed.Value);
            PrecipitationRate = (precipitationrate.Value);
            PrecipitationType = (precipitationtype.Value);
        }

        /// <summary>
        /// Expects an open connection. The order of Process calls matters: each group must be
        /// processed before its values are converted below, and GetAircraftTypeFromSim near the end
        /// relies on the AircraftType group processed here.
        /// </summary>
        public void GetAircraftStatusFromSim()
        {
            try
            {              

                // Refreshes every offset with no group name, including transponder, slew, speeds,
                // attitude, time, the version string and the player position.
                FSUIPCConnection.Process();
                _transponder = transponder.Value;
                Slew = (slewMode.Value == 1);
                // Both groups are processed here because Altitude needs WritePos and
                // GetAircraftTypeFromSim needs AircraftType later in this call.
                FSUIPCConnection.Process("AircraftType");
                FSUIPCConnection.Process("WritePos");
                // Raw knots times 128, so a raw 12800 gives 100 knots; TrueAirspeed uses the same
                // scaling.
                AirspeedKnots = indicatedAirspeed.Value/128.0; // KNOTS
                GroundSpeedKnots = (groundSpeed.Value / 65536.0 * 3600 * 0.000539957);
                TrueAirspeed = trueAirspeed.Value / 128.0; //True AIRSPEED
                // Resetting both to DateTime's default means a zero year in the local block leaves
                // FSTime at that default rather than a stale value.
                FSTime = new DateTime();
                FSZuluTime = new DateTime();

                // A zero year is skipped because DateTime can't be built with year 0.
                Int16 fsLocalYear = BitConverter.ToInt16(fsLocalDateTime.Value, 8);
                if (fsLocalYear != 0)
                {

                    // Builds the first day of the given year at the read hour, minute and second;
                    // the day of year is added afterwards.
                    DateTime dateNoDayOfYear = new DateTime(fsLocalYear, 1, 1, Convert.ToInt32(fsLocalDateTime.Value[0]), Convert.ToInt32(fsLocalDateTime.Value[1]), Convert.ToInt32(fsLocalDateTime.Value[2]));
                    Int16 fsLocalDayofYear = BitConverter.ToInt16(fsLocalDateTime.Value, 6);
                    // Adds the day-of-year minus one as whole days, so a day of year of 1 keeps
                    // the first day and 32 moves 31 days on.
                    FSTime = dateNoDayOfYear.Add(new TimeSpan(fsLocalDayofYear - 1, 0, 0, 0));
                }
                
                // Zulu time comes from the connection's UTCDateTime property, not from a byte
                // block in this class.
                FSZuluTime = ReadDateAndTime();

                Paused = pausestate.Value;
                Int16 simulationfactor = 256;
                // Both operands are integers, so the division truncates: a raw 512 gives 2, and a
                // raw 384 gives 1.
                SimulationRate = Convert.ToInt16(simulationRate.Value / simulationfactor);                  

                ApMasterSwitch = (apMasterSwitch.Value == 0) ? false : true;
                // The raw value divided by 256, times 60, times 3.28084, rounded; a raw 256 gives
                // 196.85 and then 197 ft/min.
                VerticalSpeed = Convert.ToInt32(Convert.ToDouble(verticalSpeed.Value)  * 60*3.28084 / 256); // in ft/ min
                // The raw angle spans 2^32 per full turn, so a raw 2^30 gives 90 degrees; Bank
                // uses the same scaling.
                Pitch = Convert.ToInt32(Convert.ToDouble(pitch.Value) * 360 / 4.294967296E+09);
                Bank = Convert.ToInt32(Convert.ToDouble(bank.Value) * 360 / 4.294967296E+09);
               
                InternationalUnits = internationalUnits.Value;
                // Converted from metres only when the units flag is 2; any other value is taken as
                // already in feet.
                AltimeterAltitude = (InternationalUnits == 2) ? ConvertMetres2Feet(altimeterAltitude.Value) : altimeterAltitude.Value;

                GForce = gForce.Value;
                TotalVelocity = totalVelocity.Value;
                // Metres rounded to whole feet by the double overload of ConvertMetres2Feet.
                PressureAltitude = ConvertMetres2Feet(pressureAltitude.Value);
                AltimeterSetting = altimeterSetting.Value ;
                VerticalSpeedAtTouchdown = verticalSpeedAtTouchdown.Value / 256.0;
                PlaneOnGround = (planeOnGround.Value == 0) ? false : true;
                StallWarning = (stallWarning.Value == 0) ? false : true;
                OverspeedWarning = (overspeedWarning.Value == 0) ? false : true;
                SimulatorVersion = simulatorVersion.Value;
                AircraftName = aircraftName.Value;
                AircraftType = aircraftType.Value;
                
                AircraftAIRFile = aircraftAIRfile.Value;

                Compass = compass.Value;
                HasCrashed = (crashed.Value == 0) ? false : true;
                FsLongitude lon = new FsLongitude(playerLongitude.Value);

                FsLatitude lat = new FsLatitude(playerLatitude.Value);
                Latitude = lat.DecimalDegrees;
                Longitude = lon.DecimalDegrees;
                // The high 32 bits of the WritePos altitude hold whole metres. A raw value with
                // high half 100 gives 328 feet, and the low half, the fractional part, is ignored.
                int[] halves = long2doubleInt(airplaneAltitude1.Value);
                Altitude = ConvertMetres2Feet(halves[1]);
                halves = long2doubleInt(radioAltitude.Value);
                // The low half is 16.16 fixed point, and the integer division drops the fraction:
                // a raw 0x00640000 gives 100 metres and then 328 feet.
                RadioAltitude = ConvertMetres2Feet(halves[0] / 65536);
                // Whenever the ground flag is 1 the datum follows radio altitude. For example, a
                // datum of 5 feet taken on the ground and a radio altitude of 105 in flight give
                // an Agl of 100.
                if (onGround.Value == 1) { planeDatum = RadioAltitude; }
                Agl = RadioAltitude - planeDatum;

               
                FuelIsUnlimited = fuelIsUnlimited.Value;
            
                // Must come before the fuel and weight conversions below.
                FSUIPCConnection.Process("Payloads");                
                FuelTotalWeight = fuelTotalWeight.Value;
                LoadedWeight = loadedWeight.Value;
                ZeroFuelWeight = ConvertWeight(zeroFuelWeight.Value);
                FuelWeight = ConvertWeight(fuelWeight.Value);
                // Divides by 2^23, so a raw 8388608 gives 1.0, a full tank.
                FuelCentreLevel = fuelCentreLevel.Value / 8388608.0;
                FuelCentreLevel2 = fuelCentreLevel2.Value / 8388608.0;
                FuelCentreLevel3 = fuelCentreLevel3.Value / 8388608.0;
                FuelExternalLevel1 = fuelExternalLevel1.Value / 8388608.0;
                FuelExternalLevel2 = fuelExternalLevel2.Value  / 8388608.0;
                FuelLeftAuxLevel = fuelLeftAuxLevel.Value / 8388608.0;
                FuelLeftMainLevel = fuelLeftMainLevel.Value / 8388608.0;
                FuelLeftTipLevel = fuelLeftTipLevel.Value / 8388608.0;
                FuelRightAuxLevel = fuelRightAuxLevel.Value / 8388608.0;
                FuelRightMainLevel = fuelRightMainLevel.Value / 8388608.0;
                FuelRightTipLevel = fuelRightTipLevel.Value / 8388608.0;
                // Runs after every level is set above, and uses the capacities fetched with the
                // AircraftType group.
                FuelTotalGallons = ComputeFuelTotalGallons();
                Eng1FF = eng1FF.Value;
                Eng2FF = eng2FF.Value;
                Eng3FF = eng3FF.Value;
                Eng4FF = eng4FF.Value;
                // Also refreshes the gear, parking brake and retractable-gear offsets read below.
                FSUIPCConnection.Process("FlapsLevel"); //for determination of flaps Level
                // A raw 16383 gives 1.0, and a raw 8191 gives about 0.5; GearPercent uses the same
                // scale.
                FlapsLevel = Convert.ToDouble(FlapsLevelOffset.Value) / 16383.0;
                GearPercent = Convert.ToDouble(gearPercent.Value) / 16383.0;
                if (isgearRetractable.Value == 0)
                    isGearRetractable = false;
                else
                    isGearRetractable = true;

                
                FSUIPCConnection.Process("Mixture"); //for determination of mixture level
                // The divisor is 16384, so a raw 4096 gives 0.25.
                MixtureLevelEngine1 = Convert.ToDouble(MixtureOffsetEngine1.Value) / 16384.0;
                if (_failureMinMixtureEngine1)
                {
                    // The floor fraction converted back to the raw scale: 0.25 becomes 4096.
                    Int16 MixtureLevelEngine1Short = Convert.ToInt16(_failureMinMixtureEngine1Value * 16384.0);
                    // The level and the minimum are fractions; only the offset takes the raw value.
                    if (MixtureLevelEngine1 < _failureMinMixtureEngine1Value)
                    {
                        MixtureLevelEngine1 = _failureMinMixtureEngine1Value;
                        // Writes the floor only when the read level is below it, so a read of 0.1
                        // against a floor of 0.25 sends 4096, while a read of 0.3 writes nothing.
                        MixtureOffsetEngine1.SetValue(MixtureLevelEngine1Short);
                        FSUIPCConnection.Process("Mixture");
                    }
                }
                // verify the version of XUIPC Dll
                if (!String.IsNullOrEmpty(xUIPCVersion.Value))
                { this.XUIPCVersion = xUIPCVersion.Value; }
                
                if (parkingBrake.Value == 0)
                    ParkingBrake = false;
                else
                    ParkingBrake = true;
                // Only reads offset values, so it must stay after Process("AircraftType") above.
                GetAircraftTypeFromSim();
                GetWeather();
            }
            catch (FSUIPCException ex)
            {
                // Any FSUIPC error other than the send-message one marks the link down without
                // closing it. The send-message error closes the connection as well and reports a
                // lost connection.
                if (ex.FSUIPCErrorCode != FSUIPCError.FSUIPC_ERR_SENDMSG)
                {
                    IsConnected = false;
                    StatusDisplay = ex.Message;
                }
                else
                {
                    FSUIPCConnection.Close();
                    IsConnected = false;
                    StatusDisplay = "The connection to Flight Sim has been lost.";
                }
            }
            catch (Exception e)
            {
                // Any other exception marks the link down but leaves it open; fields past the
                // failing step keep their previous values.
                StatusDisplay = e.Message;
                IsConnected = false;
            }
        }

        /// <summary>
        /// Converts values fetched with the AircraftType group by the last status read and
        /// processes nothing itself. Calling it before any status read gives the offsets' default
        /// values.
        /// </summary>
        public void GetAircraftTypeFromSim()
        {
            EmptyWeight = ConvertWeight(emptyWeight.Value);
            MaximumGrossWeight = ConvertWeight(maximumGrossWeight.Value);
            EstimatedCruiseFF = estimatedCruiseFF.Value;
            NumberOfEngines = numberOfEngines.Value;
            EngineType = engineType.Value;
            FuelCentreCapacity = fuelCentreCapacity.Value;
            FuelCentreCapacity2 = fuelCentreCapacity2.Value;
            FuelCentreCapacity3 = fuelCentreCapacity3.Value;
            FuelLeftMainCapacity = fuelLeftMainCapacity.Value;
            FuelExternalCapacity1 = fuelExternalCapacity1.Value;
            FuelExternalCapacity2 = fuelExternalCapacity2.Value;
            FuelLeftAuxCapacity = fuelLeftAuxCapacity.Value;
            FuelLeftTipCapacity = fuelLeftTipCapacity.Value;
            FuelRightAuxCapacity = fuelRightAuxCapacity.Value;
            FuelRightMainCapacity = fuelRightMainCapacity.Value;
            FuelRightTipCapacity = fuelRightTipCapacity.Value;
            // All eleven capacities are added as raw integers before being stored as a double.
            FuelTotalCapacity = (FuelCentreCapacity + FuelCentreCapacity2 + FuelCentreCapacity3 + FuelLeftMainCapacity + FuelExternalCapacity1 + FuelExternalCapacity2 + FuelLeftAuxCapacity + FuelLeftTipCapacity + FuelRightAuxCapacity + FuelRightMainCapacity + FuelRightTipCapacity);
           
            // Each design speed is the raw double times the constant 0.592484.
            DesignSpeedVS0 = designSpeedVS0.Value * 0.592484 ;
            DesignSpeedVS1 = designSpeedVS1.Value * 0.592484 ;
            DesignSpeedVC = designSpeedVC.Value * 0.592484 ;
            
            FuelType = (EngineType == 0) ? 0 : 1; // byte
            
            // The weight factor multiplies gallons of capacity: 6.0 when EngineType is 0,
            // otherwise 6.7.
            double FuelWeightFactor = (EngineType == 0) ? 6.0D : 6.7D;
            int LeftRightFuel = Convert.ToInt32(Convert.ToDouble(FuelTotalCapacity) / 2 * FuelWeightFactor);
            // Half the total capacity times the weight factor is taken from the spare weight
            // before dividing by 225. For example, max gross 2500, empty 1500 and capacity 50 with
            // engine type 0 give 50/2*6 = 150, then 850/225 = 3.78, rounded to 4 seats.
            Seats = Math.Min(400, Convert.ToInt32(Convert.ToDouble(MaximumGrossWeight - EmptyWeight - LeftRightFuel) / 225));
            
              
            // The same weight factor is applied to the full capacity here, not half of it.
            MaximumRange = Convert.ToDouble(FuelTotalCapacity * FuelWeightFactor) / EstimatedCruiseFF;
            
 
        }
        /// <summary>
        /// Returns an empty list when the sim reports no stations or the buffer is too short. Each station is 48 bytes: a double at the start and a 16-byte name at byte 32.
        /// </summary>
        public List<Cpayload> GetPayloadsFromSim() // method to read Payloads
        {
            FSUIPCConnection.Process("Payloads"); // useless because the process is done before : GetAircraftStatusFromSim
            List<Cpayload> mylist = new List<Cpayload>();
            try
            {
                int i;
                int numberPayloads = payloadsCount.Value;
                // A zero or negative count returns the empty list before the station block is
                // touched.
                if (numberPayloads < 1) { return mylist; }
                byte[] myarrayGiven = payloadStations.Value;

               // The buffer must reach 16 bytes past the 32-byte name start of a block beyond the
               // last station: 3 stations need 32 + 144 + 16 = 192 bytes. Against the 2928-byte
               // buffer, 60 stations is the most that passes, and a shorter buffer gives an empty
               // list.
               if (myarrayGiven != null && myarrayGiven.Length >= (32 + (numberPayloads * 48) + 16))
                {
                    
                    for (i = 0; i < numberPayloads; i++)
                    {
                        // Each station's block starts at i*48, and its first 8 bytes are the
                        // weight double.
                        Cpayload mypayload = new Cpayload() { Number = i, Value = BitConverter.ToDouble(payloadStations.Value, i * 48) };
                        // The name is decoded as UTF-8 from the 16 bytes starting 32 bytes into
                        // the station's block.
                        string charNameEnd=Encoding.UTF8.GetString(myarrayGiven, 32 + (i * 48), 16);
                        // A name with no terminator fills all 16 bytes. The char search is
                        // ordinal: a culture search for "\0" ignores it and answers 0.
                        int charPosEnd = charNameEnd.IndexOf('\0');
                        if (charPosEnd < 0) charPosEnd = charNameEnd.Length;
                        // Lowercased so the keyword checks below match regardless of case.
                        mypayload.Name = charNameEnd.Substring(0, charPosEnd).ToLower();
                        // Crew keywords are tested first, then passenger keywords, and anything
                        // else is cargo. "First Officer" becomes crew through "officer", "Pax Row
                        // 1" becomes pax, and "Baggage" becomes cargo; a name with both kinds of
                        // keyword, such as "crew class", counts as crew.
                        if (mypayload != null)//to determine the class of the load station
                            if ((mypayload.Name.Contains("ilot")) || (mypayload.Name.Contains("officer")) || (mypayload.Name.Contains("crew")) ||
                                (mypayload.Name.Contains("flighteng")) || (mypayload.Name.Contains("navigator")) || (mypayload.Name.Contains("captain")))
                            {
                                mypayload.Class = "crew";
                            }
                            else if ((mypayload.Name.Contains("pax")) || (mypayload.Name.Contains("pass")) || (mypayload.Name.Contains("row")) || (mypayload.Name.Contains("class"))
                                || (mypayload.Name.Contains("coach")))
                            { mypayload.Class = "pax"; }
                            else { mypayload.Class = "cargo"; }
                        mylist.Add(mypayload);
                    }
                }
            }
            catch
            {
            }
            // Any exception inside the loop is swallowed, returning the stations added so far.
            return mylist;
        }
        /// <summary>
        /// Same as GetAircraftStatusFromSim, including its exception handling.
        /// </summary>
        public void GetSimStatus()
        {
            GetAircraftStatusFromSim();       
        }

        /// <summary>
        /// Returns the low 32 bits at index 0 and the high 32 bits at index 1: 0x0000006400000000
        /// gives {0, 100}. The shift left then right keeps only the low half before the cast.
        /// </summary>
        private static Int32[] long2doubleInt(long value)
        {
            Int32 i = 0;
            i = (Int32)((value << 32) >> 32);
            return new Int32[] { i, (Int32)(value >> 32) };
        }

        /// <summary>
        /// Returns the rest of the first line that starts with key, trimmed at both ends, or an
        /// empty string when the file is missing, the path is null or no line matches. The key must
        /// include any separator: key "seats" on the line "seats = 4" returns "= 4". StartsWith
        /// here is the culture-sensitive overload.
        /// </summary>
        public string SearchValueInACF(string key)
        {
            string requestvalue = "";

            if (System.IO.File.Exists(AircraftAIRFile))
            {
                foreach (string line in System.IO.File.ReadLines(AircraftAIRFile))
                {
                    if (line.StartsWith(key))
                    {
                        requestvalue += line.Substring(key.Length).TrimStart().TrimEnd();
                        break;
                    }
                }

            }
            return requestvalue;
        }

        /// <summary>
        /// Comes from the connection's UTCDateTime property rather than the Zulu byte offsets.
        /// </summary>
        public DateTime ReadDateAndTime()
        {
            return FSUIPCConnection.UTCDateTime;
            
        }
        /// <summary>
        /// To write Sim UTC
        /// </summary>
        /// <param name="utc"> 10 bytes sequential</param>
        public void WriteDate(DateTime utc)
        {
            // Builds the 10-byte layout that begins at the Zulu block address. Bytes 0-2 hold
            // hour, minute and second, bytes 3-4 the day of year, bytes 5-8 the year as four
            // bytes, and byte 9 stays zero. Index 3 falls on the same address as index 6 of the
            // local block that is read.
            byte[] DateTimeArray = new byte[] { Convert.ToByte(utc.Hour), Convert.ToByte(utc.Minute), Convert.ToByte(utc.Second),0,0,0,0,0,0,0};
            byte[] dayOfYear = BitConverter.GetBytes(Convert.ToInt16(utc.DayOfYear));
            Array.Copy(dayOfYear, 0, DateTimeArray, 3, 2);
            byte[] ccyear = BitConverter.GetBytes(utc.Year);
            Array.Copy(ccyear, 0, DateTimeArray, 5, 4);

            // The group is processed once before the new bytes are set and once after to send
            // them.
            FSUIPCConnection.Process("ZuluTime");
            fsZuluDateTime.SetValue(DateTimeArray);
            FSUIPCConnection.Process("ZuluTime");
        }

        /// <summary>
        /// Writes 1 for pause and 0 for resume, then processes only the SetPause group.
        /// </summary>
        public void SetPaused(bool isPause)
        {
            if (isPause)
            {
                setPause.Value = 1;
            }
            else
            {
                setPause.Value = 0;
            }
            FSUIPCConnection.Process("SetPause");
        }

        /// <summary>
        /// Sends a standard keyboard control with no parameter to the flight sim.
        /// Returns true if the event is supported; false otherwise.
        /// </summary>
        /// 
        public bool SendFSControl(PrilaVex.TEvents ev)
        {
            // Events not in _fsControlIds return false without contacting the simulator. A mapped
            // event writes its id to sendControl and processes the ungrouped offsets, which also
            // refreshes all other ungrouped offsets.
            if (!_fsControlIds.TryGetValue(ev, out int id))
                return false;

            sendControl.Value = id;
            FSUIPCConnection.Process();
            return true;
        }

        /// <summary>
        /// Activate or deactivates the system failure for the flaps we need to use for simulators similar to FSX, 
        /// other simulators have their own flaps systems so this won't be needed, but I added it here because it's 
        /// an edge case that would otherwise be hard to incorporate in the wider program.
        /// </summary>
        public void WriteFailureFlaps(bool active)
        {
            //takes 'true' as  255 as input and writes that to the simulator.  'False' takes a 0 and writes it.
            //fairly self explained, as we are just writing something to the simulator.
            FailureFlaps.Value = active ? (byte)255 : (byte)0;
            FSUIPCConnection.Process("FailureFlaps");
        }

        public void WriteFailureSimVar(string simVarName, double value)
        {
        }

        /// <summary>
        /// Writes the weight in pounds of one payload station, a double at the start of its
        /// 48-byte block.
        /// </summary>
        public void WritePayload(int station, double weight)
        {
            // The offset for a station is created once and reused. Its address is 0x1400 plus 48
            // per station, so station 2 sits at 0x1460.
            if (payloadStationsToWrite[station] == null)
            {
                payloadStationsToWrite[station] = new Offset<double>("PayloadStation", 0x1400 + 48 * station);
            }
            payloadStationsToWrite[station].Value = weight;
            FSUIPCConnection.Process("PayloadStation");
        }

        /// <summary>
        /// Sets every tank to the same level, a fraction of its capacity (scaled by 2^23 as read).
        /// </summary>
        public void WriteFuelLevel(double level)
        {
            // The fraction is scaled by 2^23 and truncated, so 0.5 gives 4194304 in every tank;
            // all eleven tanks get the same raw value whatever their capacities.
            int value = (int)(level * 8388608.0);
            foreach (Offset<int> tank in new[] { fuelCentreLevel, fuelCentreLevel2, fuelCentreLevel3, fuelExternalLevel1, fuelExternalLevel2,
                fuelLeftAuxLevel, fuelLeftMainLevel, fuelLeftTipLevel, fuelRightAuxLevel, fuelRightMainLevel, fuelRightTipLevel })
            {
                tank.Value = value;
            }
            FSUIPCConnection.Process("Payloads");
        }

        /// <summary>
        /// Moves the user aircraft: position, altitude in metres, heading and ground speed, in the
        /// units the offsets are read in.
        /// </summary>
        public void WritePosition(GeoCoordinatePortable.GeoCoordinate wp)
        {
            // Latitude and longitude are scaled by the constant factors shown; for longitude, 90
            // degrees becomes 2^64 / 4 = 2^62.
            airplaneLatitude.Value = (long)(wp.Latitude * 10001750.0 * 65536.0 * 65536.0 / 90.0);
            airplaneLongitude.Value = (long)(wp.Longitude * 65536.0 * 65536.0 * 65536.0 * 65536.0 / 360.0);
            // Metres times 2^32 puts whole metres in the high half, matching how Altitude is read
            // back.
            airplaneAltitude1.Value = (long)(wp.Altitude * 65536.0 * 65536.0);
            airplanePitch.Value = 0;
            // Pitch is written as level, and bank as -1 degree in the 2^32-per-turn scaling used
            // when reading.
            airplaneBank.Value = (int)(-1 * 4.294967296E+09 / 360);
            // Going through uint lets headings of 180 degrees and more wrap into the negative int
            // range: 180 gives 2^31, which is stored as int.MinValue.
            airplaneHeading.Value = (int)(uint)(wp.Course * 4.294967296E+09 / 360);
            // Speed is truncated to an integer and written without scaling.
            airplaneAirSpeed.Value = (int)wp.Speed;
            FSUIPCConnection.Process("WritePos");
        }
        /// <summary>
        /// Writes a message/text to the black banner in the upper left corner of the MSFC and FSX sims
        /// </summary>
        public void WriteMessage(string message, short seconds)
        {
            // The message must encode to at most 128 bytes, or Array.Copy throws. Shorter text
            // leaves zero bytes after it in the buffer.
            byte[] encodedComment = Encoding.Default.GetBytes(message);
            byte[] commentArea = new byte[128];
            Array.Copy(encodedComment, 0, commentArea, 0, encodedComment.Length);
            MessageTextAreaOffset.SetValue(commentArea);
            MessageTextAreaDisplayOffset.SetValue(seconds);

            FSUIPCConnection.Process("TextArea");
        }

        public void SetMetar(string metar)
        {
            // Same padding as WriteMessage but into 4096 bytes; a longer METAR makes Array.Copy
            // throw.
            byte[] encodedComment = Encoding.Default.GetBytes(metar);
            byte[] commentArea = new byte[4096];
            Array.Copy(encodedComment, 0, commentArea, 0, encodedComment.Length);
            setMetar.SetValue(commentArea);
            FSUIPCConnection.Process("Metar");
        }

        /// <summary>
        /// Changes the flight simulators simulation rate, idea being to use this like a 'Hurry Up' circuit button.
        /// </summary>
        public void WriteSimulationRate(short rate)
        {
            // Multiplied by 256 to match the read scaling, so a rate of 4 writes 1024. Processing
            // the ungrouped offsets sends it, because simulationRate has no group.
            simulationRate.Value = (short)(rate * 256);
            FSUIPCConnection.Process();
        }
        public void LoadFlight(string filename)
        {
            // The name must encode to at most 252 bytes, or Array.Copy throws; it is zero-padded
            // to the full area.
            byte[] encodedName = Encoding.Default.GetBytes(filename);
            byte[] area = new byte[252];
            Array.Copy(encodedName, 0, area, 0, encodedName.Length);
            LoadFlightOffset.SetValue(area);
            FSUIPCConnection.Process("LoadFlight");

            // Zero is written to the command offset in a second Process, after the name has been
            // sent in the first.
            LoadFlightCommand.SetValue(0);
            FSUIPCConnection.Process("LoadFlight");
        }


        /// <summary>
        /// Members take consecutive values from 0 in declaration order, so Cabin is 9.
        /// </summary>
        private enum LightType : int
        {
            Navigation = 0,
            Beacon,
            Landing,
            Taxi,
            Strobes,
            Instruments,
            Recognition,
            Wing,
            Logo,
            Cabin,
        }

        // ── FS Event Control ID mapping ──────────────────────────────────────────
        // Maps PrilaVex.TEvents to its corresponding FSUIPC sendControl ID.
        private static readonly System.Collections.Generic.Dictionary<TEvents, int> _fsControlIds =
            new System.Collections.Generic.Dictionary<TEvents, int>
            {
                { TEvents.Beacon,           66096 },
                { TEvents.strobe,           66097 },
                { TEvents.KEY_LANDING_LIGHTS_TOGGLE,     66098 },
                { TEvents.taxiLight,        66099 },
                { TEvents.navLight,         66100 },
                { TEvents.logoLight,        66101 },
                { TEvents.spoiler,          66102 },
                { TEvents.TOGGLE_PARKING_BRAKES,     66103 },
                { TEvents.AP,               66104 },
                { TEvents.IrsBonusToggle,   66105 },
            };
    #endregion
}

}
