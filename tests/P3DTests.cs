/*
 * Tests the SimConnect connector SimConnectP3D against an in-process SimConnectSimulator. Tests
 * set simulation variables and an aircraft.cfg in a temp folder, then open the connector. Pump
 * calls ReceiveSimConnectMessage on each wait, so nothing is received unless pumped. Results are
 * read from Current, raised events, or the simulator's record of transmitted events, calls and
 * written variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CCalsario;
using CP3D;
using GeoCoordinatePortable;
using LockheedMartin.Prepar3D.SimConnect;
using PrilaVex;
using Xunit;

namespace SimLayer.Tests
{
    /// <summary>
    /// The collection keeps these tests sequential, because the static simulator is shared by all
    /// of them.
    /// </summary>
    [Collection("P3D")]
    public class P3DTests : IDisposable
    {
        /// <summary>
        /// Sample aircraft.cfg with two tanks and three stations. Each station_load starts with the
        /// station's initial weight.
        /// </summary>
        const string AircraftCfg = "[GENERAL]\nui_createdby = \"Lockheed Martin\"\n[fuel]\nLeftMain = -1, 0, 0, 30, 0\nRightMain = 1, 0, 0, 30, 0\n" +
            "[WEIGHT_AND_BALANCE]\nstation_load.0 = \"170, -4, -1, 0\"\nstation_load.1 = \"180, 0, 0, 0\"\nstation_load.2 = \"50, 0, 0, 0\"\n" +
            "station_name.0 = \"Pilot\"\nstation_name.1 = \"Passenger Row 1\"\nstation_name.2 = \"Cargo Hold\"\n";
        readonly TempDir dir = new TempDir();
        readonly SimConnectP3D sc = new SimConnectP3D();
        readonly EventLog events = new EventLog();

        public P3DTests()
        {
            SimConnectSimulator.Reset();
            // The simulator reports this aircraft path, while the file is written with a backslash
            // before aircraft.cfg. Both path forms are checked in the loaded-aircraft test.
            SimConnectSimulator.AircraftLoaded = dir.Path + "/sim/c172/aircraft.cfg";
            dir.Write("sim/c172\\aircraft.cfg", AircraftCfg);
            SimConnectSimulator.Set("TITLE", "Cessna 172");
        }

        public void Dispose()
        {
            sc.Disconnect();
            SimConnectSimulator.Reset();
            dir.Dispose();
        }

        void Open()
        {
            // The window handle is set before Connect, and events are hooked after it. Start
            // begins the periodic requests.
            sc.SetWindowHandle(IntPtr.Zero);
            Assert.Equal("OK", sc.Connect());
            events.Listen(sc);
            sc.Start();
        }

        void Pump(Func<bool> condition) => Wait.Until(sc.ReceiveSimConnectMessage, condition);

        /// <summary>
        /// Three stations weighing 100, 200 and 300 are set before Open. The wait ends once the
        /// third polled weight has arrived.
        /// </summary>
        void PollStations()
        {
            SimConnectSimulator.Set("PAYLOAD STATION COUNT", 3);
            for (int i = 1; i <= 3; i++) SimConnectSimulator.Set("PAYLOAD STATION WEIGHT:" + i, 100.0 * i);
            Open();
            Pump(() => sc.Current.PayloadWeights?.Length == 3 && sc.Current.PayloadWeights[2] == 300);
        }

        /// <summary>
        /// Reads the station weights back from the simulator, so the tests can check what
        /// SetPayload actually wrote.
        /// </summary>
        static IEnumerable<object> SimStationWeights => Enumerable.Range(1, 3).Select(i => SimConnectSimulator.Get("PAYLOAD STATION WEIGHT:" + i));

        [Fact]
        public void ConnectPollsSimAndPlaneThenDisconnects()
        {
            SimConnectSimulator.Set("PLANE LATITUDE", 48.2);
            SimConnectSimulator.Set("VELOCITY WORLD Y", 10);
            SimConnectSimulator.Set("G FORCE", 1.5);
            Open();
            SimConnectSimulator.SystemEvent("Frame", simSpeed: 4);

            Pump(() => sc.Current.Sim.SimulationRate == 4 && sc.Current.Plane.PlaneLatitude == 48.2);

            Assert.Equal("Cessna 172", sc.Current.Sim.PlaneName);
            // VELOCITY WORLD Y is per second and Vs per minute: 10 * 60 = 600.
            Assert.Equal(600, sc.Current.Plane.Vs);
            // GForce stays 0 even though G FORCE is set to 1.5.
            Assert.Equal(0, sc.Current.Plane.GForce);
            sc.Disconnect();
            SimConnectSimulator.Set("PLANE LATITUDE", 10.0);
            // After Disconnect, pumping for 1.5 s must not update Current, so the latitude stays
            // 48.2.
            Wait.For(sc.ReceiveSimConnectMessage, 1500);
            Assert.Equal(48.2, sc.Current.Plane.PlaneLatitude);
        }

        [Fact]
        public void ConnectAnswersTheComMessageWhenNoSimulatorRuns()
        {
            SimConnectSimulator.Running = false;
            sc.SetWindowHandle(IntPtr.Zero);
            // With no simulator running, Connect returns the COM error text instead of "OK".
            Assert.Contains("E_FAIL", sc.Connect());
        }

        [Fact]
        public void LoadedAircraftGivesPathStationsTanksEditorAndPolledWeights()
        {
            SimConnectSimulator.Set("FUEL TANK LEFT MAIN CAPACITY", 30);
            PollStations();

            Assert.Equal(dir.Path + "/sim/c172/aircraft.cfg", sc.Current.PlaneAirPath);
            Assert.Equal(dir.Path + "/sim/c172\\aircraft.cfg", sc.Current.PlaneAirData);
            Assert.True(sc.Current.isFullLoaded);
            Assert.Equal("Lockheed Martin", sc.Current.PlaneEditor);
            // Names are lowercased with spaces removed, and a class is attached: Pilot becomes
            // crew, Passenger Row 1 pax and Cargo Hold cargo. InitialValue comes from
            // station_load.
            Assert.Equal(new[] { "pilot:crew:170", "passengerrow1:pax:180", "cargohold:cargo:50" },
                sc.Current.Payloads.Select(p => $"{p.Name}:{p.Class}:{p.InitialValue}"));
            Assert.Equal(new[] { "pilot", "passengerrow1", "cargohold" }, sc.Current.PayloadNames);
            Assert.Equal(new[] { 100.0, 200.0, 300.0 }, sc.Current.PayloadWeights);
            Assert.Equal(300, sc.Current.Payloads[2].Value);
            // Tank capacity comes from the simulator variables, not the cfg: LeftMain gets 30 and
            // RightMain 0 despite the cfg values.
            Assert.Equal(new[] { "LeftMain:30", "RightMain:0" }, sc.Current.Tanks.Select(t => $"{t.Name}:{t.Capacity}"));
        }

        [Fact]
        public void LoadFlightMarksTheFlightLoadedOnlyForTheFileAsked()
        {
            // flightLoaded is private, so it is read by reflection.
            FieldInfo loaded = typeof(SimConnectP3D).GetField("flightLoaded", BindingFlags.NonPublic | BindingFlags.Instance);
            Open();
            sc.LoadFlight("c:\\flights\\a.fxml");
            Pump(() => (bool)loaded.GetValue(sc));

            sc.Stop();
            sc.LoadFlight("c:\\flights\\b.fxml");
            // The simulator reports a different file than the one asked for, so flightLoaded must
            // stay false after Start.
            SimConnectSimulator.FlightLoaded = "c:\\flights\\other.fxml";
            sc.Start();
            Wait.For(sc.ReceiveSimConnectMessage, 1500);
            Assert.False((bool)loaded.GetValue(sc));
        }

        [Fact]
        public void PauseChangesAreRaisedOncePerChange()
        {
            Open();
            // Repeated states are collapsed: 1,1,2,0,0 gives one Paused, one PausePosition and one
            // Unpaused. PlaneChanged is filtered out because connecting raises it.
            foreach (uint state in new uint[] { 1, 1, 2, 0, 0 }) SimConnectSimulator.SystemEvent("Pause", state);
            Pump(() => events.Types().Contains(FSEventType.Unpaused));
            Wait.For(sc.ReceiveSimConnectMessage, 200);
            Assert.Equal(new[] { FSEventType.Paused, FSEventType.PausePosition, FSEventType.Unpaused },
                events.Types().Where(t => t != FSEventType.PlaneChanged));
        }

        [Fact]
        public void AircraftAndRateChangesAreRaised()
        {
            Open();
            Pump(() => events.Types().Contains(FSEventType.PlaneChanged));
            SimConnectSimulator.Set("TITLE", "Beech Baron");
            SimConnectSimulator.SystemEvent("Frame", simSpeed: 2);
            Pump(() => events.Types().Contains(FSEventType.SimulationRate));
            Assert.Equal("Beech Baron", events.LastValue(FSEventType.PlaneChanged));
            // One Frame at a new speed raises SimulationRate once, carrying the value 2.
            Assert.Equal(1, events.Count(FSEventType.SimulationRate));
            Assert.Equal(2, events.LastValue(FSEventType.SimulationRate));
        }

        [Theory]
        [InlineData("CRASH FLAG", FSEventType.Crashed)]
        [InlineData("IS SLEW ACTIVE", FSEventType.Slew)]
        public void CrashOrSlewDisconnects(string variable, FSEventType expected)
        {
            SimConnectSimulator.Set(variable, 1);
            Open();
            // Crash or slew disconnects the connector, so the later SetPause transmits nothing.
            Pump(() => events.Types().Contains(expected));
            sc.SetPause(true);
            Assert.Empty(SimConnectSimulator.TransmittedEvents);
        }

        [Fact]
        public void QuitRaisesSimStoppedWhileSwitchedOffEventsStaySilent()
        {
            Open();
            SimConnectSimulator.SystemEvent("FlightSaved");
            SimConnectSimulator.SystemEvent("FlightLoaded");
            SimConnectSimulator.Quit();
            Pump(() => events.Types().Contains(FSEventType.SimStopped));
            // FlightSaved and FlightLoaded are not raised, while Quit raises SimStopped and
            // disconnects.
            Assert.DoesNotContain(FSEventType.FlightSaved, events.Types());
            sc.SetPause(true);
            Assert.Empty(SimConnectSimulator.TransmittedEvents);
        }

        [Fact]
        public void ControlsReachTheSimulator()
        {
            Open();
            SimConnectSimulator.SystemEvent("Frame", simSpeed: 4);
            Pump(() => sc.Current.Sim.SimulationRate == 4);

            sc.SetPause(true);
            sc.SetPause(false);
            Assert.True(sc.SetSimulationRate(true));
            Assert.True(sc.SetSimulationRate(false));
            Assert.True(sc.SetSimulationRateNormal());
            sc.WriteDateAndTime(new DateTime(2024, 12, 31, 23, 59, 0));
            sc.TransmitEvent(NOTIFICATION_GROUPS.Sim, TEvents.TOGGLE_JETWAY);
            sc.PTransmitEvent(TEvents.REQUEST_FUEL, 3);
            sc.WriteMessage(new string('y', 130), MessageTypeEnum.Error, 4);
            Assert.True(sc.LoadFlightPlan("c:\\plans\\b.pln"));
            Assert.True(sc.LoadWeatherTheme("Stormy"));
            sc.SetMetar("KSEA 051200Z 18005KT 10SM OVC020 10/08 A3001");

            // Starting from rate 4: true sends SIM_RATE_DECR and false SIM_RATE_INCR. Normal sends
            // DECR twice (4 to 1) because Current still reads 4. Dec 31 2024 is day 366, and no
            // seconds event is sent. PTransmitEvent of REQUEST_FUEL goes out as REQUEST_FUEL_KEY
            // with its data.
            Assert.Equal(new[] { "PAUSE_ON:1", "PAUSE_OFF:0", "SIM_RATE_DECR:1", "SIM_RATE_INCR:1", "SIM_RATE_DECR:1", "SIM_RATE_DECR:1",
                "ZULU_YEAR_SET:2024", "ZULU_DAY_SET:366", "ZULU_HOURS_SET:23", "ZULU_MINUTES_SET:59", "TOGGLE_JETWAY:0", "REQUEST_FUEL_KEY:3" },
                SimConnectSimulator.TransmittedEvents.Select(e => $"{e.Name}:{e.Data}"));
            // An Error message becomes PRINT_RED with its duration and the text cut to 128
            // characters. The METAR is passed with the value 10 ahead of it.
            Assert.Equal(new[] { "Text:PRINT_RED:4:" + new string('y', 128), "FlightPlanLoad:c:\\plans\\b.pln", "WeatherSetModeTheme:Stormy",
                "WeatherSetObservation:10:KSEA 051200Z 18005KT 10SM OVC020 10/08 A3001" }, SimConnectSimulator.Calls);
        }

        [Fact]
        public void VariableWritesAndMovePlaneReachTheUserAircraft()
        {
            Open();
            sc.WriteSimVar("LIGHT LOGO", "bool", 1);
            // Variable names are matched without regard to case, so "Light Logo" overwrites LIGHT
            // LOGO with 0.
            sc.WriteSimVar("Light Logo", "bool", 0);
            sc.WriteSimVar("LIGHT NAV", "bool", 1);
            sc.WriteSimVar("LIGHT BEACON", "bool", 1);
            sc.PSetData(DEFINITION.RotationY, 2.5);
            Assert.True(sc.SetData(DEFINITION.VelocityZ, 7));
            Assert.True(sc.MovePlane(new GeoCoordinate(47, 8) { Altitude = 400, Course = 180, Speed = 90 }));

            Assert.Equal(0.0, SimConnectSimulator.Get("LIGHT LOGO"));
            Assert.Equal(1.0, SimConnectSimulator.Get("LIGHT BEACON"));
            Assert.Equal(2.5, SimConnectSimulator.Get("ROTATION VELOCITY BODY Y"));
            Assert.Equal(7.0, SimConnectSimulator.Get("VELOCITY BODY Z"));
            Assert.Equal(new object[] { 47.0, 8.0, 400.0, 180.0, 90.0 },
                new[] { "PLANE LATITUDE", "PLANE LONGITUDE", "PLANE ALTITUDE", "PLANE HEADING DEGREES TRUE", "GROUND VELOCITY" }.Select(n => SimConnectSimulator.Get(n)));

            sc.Disconnect();
            // After a reconnect, WriteSimVar still reaches the simulator.
            Assert.Equal("OK", sc.Connect());
            sc.WriteSimVar("LIGHT LOGO", "bool", 1);
            Assert.Equal(1.0, SimConnectSimulator.Get("LIGHT LOGO"));
        }

        [Fact]
        public void AircraftSwitchReadsTheNewConfigAndRebuildsTheStations()
        {
            SimConnectSimulator.Set("MAX GROSS WEIGHT", 2000);
            PollStations();
            dir.Write("sim/baron\\aircraft.cfg", "[GENERAL]\nui_createdby = \"Beechcraft\"\n[WEIGHT_AND_BALANCE]\n" +
                "station_load.0 = \"170, 0, 0, 0\"\nstation_load.1 = \"170, 0, 0, 0\"\nstation_load.2 = \"180, 0, 0, 0\"\nstation_load.3 = \"40, 0, 0, 0\"\n" +
                "station_name.0 = \"Pilot\"\nstation_name.1 = \"Copilot\"\nstation_name.2 = \"Rear Seat\"\nstation_name.3 = \"Baggage\"\n");
            // Changing the loaded path and the TITLE makes the connector read the new cfg and
            // rebuild four stations.
            SimConnectSimulator.AircraftLoaded = dir.Path + "/sim/baron/aircraft.cfg";
            SimConnectSimulator.Set("PAYLOAD STATION COUNT", 4);
            SimConnectSimulator.Set("PAYLOAD STATION WEIGHT:4", 40.0);
            SimConnectSimulator.Set("TITLE", "Beech Baron");

            Pump(() => sc.Current.PayloadWeights.Length == 4 && sc.Current.PayloadWeights[3] == 40);

            Assert.Equal("Beechcraft", sc.Current.PlaneEditor);
            Assert.Equal(new[] { "pilot", "copilot", "rearseat", "baggage" }, sc.Current.Payloads.Select(p => p.Name));
            // SetPayload uses the rebuilt station list, so "baggage" maps to the fourth station.
            Assert.Equal("OK", sc.SetPayload("baggage", 90));
            Assert.Equal(90, SimConnectSimulator.Get("PAYLOAD STATION WEIGHT:4"));
        }

        [Fact]
        public void SetPayloadWritesEveryStationUnlessPastMaxGrossWeight()
        {
            SimConnectSimulator.Set("MAX GROSS WEIGHT", 2000);
            SimConnectSimulator.Set("FUEL TOTAL QUANTITY WEIGHT", 500.0);
            PollStations();

            Assert.Equal("OK", sc.SetPayload("passengerrow1", 150));
            Assert.Equal(new object[] { 100, 150, 300 }, SimStationWeights);
            // 150 on one station stays within the 2000 maximum, while 1200 pushes the total past
            // it. The "KO:" answer then carries the reason and nothing is written.
            Assert.Equal("KO:Poids maxi.atteint", sc.SetPayload("passengerrow1", 1200));
        }

        [Fact]
        public void SecondSetPayloadKeepsTheStationTheFirstSet()
        {
            SimConnectSimulator.Set("MAX GROSS WEIGHT", 2000);
            PollStations();
            Assert.Equal("OK", sc.SetPayload("passengerrow1", 150));
            Assert.Equal("OK", sc.SetPayload("cargohold", 250));
            // The second call keeps the 150 written by the first instead of restoring the polled
            // weight.
            Assert.Equal(new object[] { 100, 150, 250 }, SimStationWeights);
        }

        [Fact]
        public void SetFuelSetsOneLevelOnEveryTank()
        {
            SimConnectSimulator.Set("FUEL TANK CENTER CAPACITY", 80);
            Open();
            Pump(() => sc.Current.FuelCapacity() == 80);
            Assert.Equal("OK", sc.SetFuel(20));
            // Only the center tank has capacity 80, so 20 becomes level 0.25. The same level is
            // written to every tank, including one with no capacity.
            Assert.Equal(0.25, SimConnectSimulator.Get("FUEL TANK CENTER LEVEL"));
            Assert.Equal(0.25, SimConnectSimulator.Get("FUEL TANK RIGHT TIP LEVEL"));
        }

        [Fact]
        public void SpawnedObjectGetsWaypointsAndIsDespawned()
        {
            Open();
            Assert.True(sc.SpawnObject(new Object2Spawn { Title = "Boat", Latitude = 45, Longitude = 5, OnGround = 1 }));
            Pump(() => sc.AiID != 0);
            var route = Enumerable.Range(0, 3).Select(i => new SpawnObjectWaypoint { Latitude = 45, Longitude = 5 + i, KtsSpeed = 12 }).ToList();
            Assert.True(sc.SetSOWaypoints(sc.AiID, route));
            var sent = ((object[])SimConnectSimulator.Get("AI WAYPOINT LIST", sc.AiID)).Cast<SIMCONNECT_DATA_WAYPOINT>();
            // Each waypoint carries flag 0x4, and the last one gets an extra bit (0x400004). A
            // second call replaces the whole list.
            Assert.Equal(new uint[] { 0x4, 0x4, 0x400004 }, sent.Select(w => w.Flags));
            Assert.True(sc.SetSOWaypoints(sc.AiID, route.Take(2).ToList()));
            Assert.Equal(new uint[] { 0x4, 0x400004 }, ((object[])SimConnectSimulator.Get("AI WAYPOINT LIST", sc.AiID)).Cast<SIMCONNECT_DATA_WAYPOINT>().Select(w => w.Flags));
            Assert.True(sc.DespawnLastObject());
            Assert.Equal(new[] { sc.AiID }, SimConnectSimulator.RemovedObjects);
        }

        [Fact]
        public void TrafficSpawnPassesRequestIdsFrom1000ThenMovesAndRemoves()
        {
            var assigned = new List<TrafficObjectAssignedArgs>();
            sc.TrafficObjectAssigned += (s, e) => assigned.Add(e);
            Open();
            Assert.True(sc.SpawnTrafficAircraft("Boeing 737", "N123", 47, -122, 2000, 0, 0, 180, 200, false, 1000));
            Assert.True(sc.SpawnTrafficAircraft("Boeing 737", "N456", 47, -122, 2000, 0, 0, 180, 200, false, 999));
            // Only the spawn with request id 1000 is assigned; the one given 999 never is. The
            // short extra pump confirms no second assignment arrives.
            Pump(() => assigned.Count == 1);
            Wait.For(sc.ReceiveSimConnectMessage, 100);
            uint id = assigned.Single().ObjectId;
            Assert.Equal(1000u, assigned[0].RequestId);

            Assert.True(sc.MoveTrafficAircraft(id, new TrafficInjectionData { Latitude = 47.1, Longitude = -122.1, Altitude = 2100, Heading = 185, OnGround = 1 }));
            var position = (SIMCONNECT_DATA_INITPOSITION)SimConnectSimulator.Get("Initial Position", id);
            Assert.Equal(47.1, position.Latitude);
            Assert.Equal(1u, position.OnGround);
            // Moving a traffic object sets its initial position with OnGround 1 and airspeed 0.
            Assert.Equal(0u, position.Airspeed);
            sc.UpdateTrafficAircraftVelocity(id, new TrafficVelocityData { VelocityWorldX = 3, VelocityWorldZ = 4, GroundVelocity = 300 });
            Assert.Equal(new object[] { 3.0, 4.0, 300.0 }, new[] { "VELOCITY WORLD X", "VELOCITY WORLD Z", "GROUND VELOCITY" }.Select(n => SimConnectSimulator.Get(n, id)));

            sc.RemoveTrafficAircraft(id);
            Assert.Contains(id, SimConnectSimulator.RemovedObjects);
        }

        [Fact]
        public void PeriodicRefreshArrivesThroughDataReceived()
        {
            var received = new List<FSDataReceived>();
            sc.DataReceived += (s, e) => received.Add(e);
            SimConnectSimulator.Set("BRAKE PARKING POSITION", 1);
            Open();
            // Waits for the periodic refresh answer and unpacks its first data item as
            // RefreshDataStruct to check the parking brake.
            Pump(() => received.Any(r => r.Request == DATA_REQUESTS.RefreshDataRequest));
            var refresh = (RefreshDataStruct)((SIMCONNECT_RECV_SIMOBJECT_DATA)received.First(r => r.Request == DATA_REQUESTS.RefreshDataRequest).Data).dwData[0];
            Assert.True(refresh.parkingBrakeState);
        }
    }
}
