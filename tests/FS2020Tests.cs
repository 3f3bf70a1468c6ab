/*
 * Exercises SimConnectFS2 against the static SimConnectSimulator. Each test seeds simulator
 * variables and aircraft files, connects through Open, then pumps messages until the connector's
 * Current state or the EventLog shows the expected change. It then checks what the simulator
 * recorded (variables, TransmittedEvents, Calls, RemovedObjects), often in exact order. Simulator
 * state is static and shared by every test, so the constructor and Dispose both reset it. Aircraft
 * config files go into a temporary community folder that Open hands to the connector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CCalsario;
using CFS2020;
using GeoCoordinatePortable;
using Microsoft.FlightSimulator.SimConnect;
using PrilaVex;
using Xunit;

namespace SimLayer.Tests
{
    /// <summary>
    /// xUnit runs tests in one named collection one at a time, which the static simulator state
    /// requires.
    /// </summary>
    [Collection("FS2020")]
    public class FS2020Tests : IDisposable
    {
        /// <summary>
        /// The three station_load entries become the stations pilot, passengerrow1 and
        /// frontbaggage, expected as crew, pax and cargo with initial weights 170, 180 and 50.
        /// </summary>
        const string FlightModel = "[WEIGHT_AND_BALANCE]\nstation_load.0 = \"170, 1.0, 0, 0, TT:MENU.PAYLOAD.PILOT, 1\"\n" +
            "station_load.1 = \"180, 0, 0, 0, Passenger Row 1, 2\"\nstation_load.2 = \"50, 0, 0, 0, Front Baggage, 3\"\n";
        readonly TempDir dir = new TempDir();
        readonly SimConnectFS2 sc = new SimConnectFS2();
        readonly EventLog events = new EventLog();

        /// <summary>
        /// The loaded aircraft path here points at the asobo_cj4 folder that LooseAircraft writes
        /// under the community package.
        /// </summary>
        public FS2020Tests()
        {
            SimConnectSimulator.Reset();
            SimConnectSimulator.AircraftLoaded = "SimObjects\\Airplanes\\asobo_cj4\\aircraft.CFG";
            SimConnectSimulator.Set("TITLE", "Cessna CJ4");
        }

        public void Dispose()
        {
            // The connector is disconnected before the shared simulator is reset.
            sc.Disconnect();
            SimConnectSimulator.Reset();
            dir.Dispose();
        }

        string Community => Path.Combine(dir.Path, "community");

        /// <summary>A community package with the aircraft's loose config files.</summary>
        void LooseAircraft(string aircraftCfg)
        {
            // The paths mix separators and letter case as given: aircraft.CFG goes under
            // SimObjects/Airplanes and flight_model.cfg under simobjects/airplanes, both in
            // asobo_cj4.
            Directory.CreateDirectory(Community + "/pkg/SimObjects/Airplanes/asobo_cj4");
            dir.Write("community/pkg/SimObjects/Airplanes/asobo_cj4\\aircraft.CFG", aircraftCfg);
            dir.Write("community/pkg/simobjects/airplanes/asobo_cj4\\flight_model.cfg", FlightModel);
        }

        void Open()
        {
            sc.SetSimFolders(Community, Path.Combine(dir.Path, "root"));
            sc.SetWindowHandle(IntPtr.Zero);
            // Connect must answer "OK" here. The listener is attached before Start, so events
            // raised after Start reach the log.
            Assert.Equal("OK", sc.Connect());
            events.Listen(sc);
            sc.Start();
        }

        void Pump(Func<bool> condition) => Wait.Until(sc.ReceiveSimConnectMessage, condition);

        static string AreaText(string name)
        {
            byte[] bytes = SimConnectSimulator.ReadClientData(name);
            // Client data areas are zero-terminated; with no zero byte the whole array is read as
            // text.
            int end = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, end < 0 ? bytes.Length : end);
        }

        [Fact]
        public void ConnectPollsSimPlaneAutopilotAndRadiosThenDisconnects()
        {
            SimConnectSimulator.Set("PLANE LATITUDE", 45.5);
            SimConnectSimulator.Set("VERTICAL SPEED", 10);
            SimConnectSimulator.Set("BRAKE PARKING INDICATOR", 1);
            SimConnectSimulator.Set("TRANSPONDER CODE:1", 0x1200);
            SimConnectSimulator.Set("AUTOPILOT MASTER", 1);
            SimConnectSimulator.Set("COM ACTIVE FREQUENCY:1", 118.5);
            Open();

            // The transponder is seeded as 0x1200 and read back as 1200. Once it matches, the
            // other seeded values are checked against the same Current.
            Pump(() => sc.Current.NavCom.Transponder == 1200);

            Assert.Equal("Cessna CJ4", sc.Current.Sim.PlaneName);
            Assert.Equal(45.5, sc.Current.Plane.PlaneLatitude);
            // A vertical speed of 10 is expected back as 600, sixty times the raw value.
            Assert.Equal(600, sc.Current.Plane.Vs);
            Assert.True(sc.Current.Plane.ParkingBrake);
            Assert.True(sc.Current.AutoPilot.AutopilotMaster);
            Assert.Equal(118.5, sc.Current.NavCom.Com1ActiveFrequency);

            sc.Disconnect();
            // After Disconnect, the changed latitude must not reach Current even after 1.5 s of
            // receiving, so polling has stopped.
            SimConnectSimulator.Set("PLANE LATITUDE", 10.0);
            Wait.For(sc.ReceiveSimConnectMessage, 1500);
            Assert.Equal(45.5, sc.Current.Plane.PlaneLatitude);
        }

        [Fact]
        public void ConnectAnswersTheComMessageWhenNoSimulatorRuns()
        {
            // With no simulator running, Connect answers with a message containing E_FAIL rather
            // than "OK".
            SimConnectSimulator.Running = false;
            sc.SetWindowHandle(IntPtr.Zero);
            Assert.Contains("E_FAIL", sc.Connect());
        }

        [Fact]
        public void LoadedAircraftGivesIcaoEditorStationsTanksAndPolledWeights()
        {
            // Gives an ICAO designator, an editor and two fuel tanks of capacity 200.
            LooseAircraft("[GENERAL]\nicao_type_designator = \"C25C\"\nui_createdby = \"Asobo Studio\"\n[FUEL]\nLeftMain = -1, 0, 0, 200, 0\nRightMain = 1, 0, 0, 200, 0\n");
            SimConnectSimulator.Set("PAYLOAD STATION COUNT", 3);
            SimConnectSimulator.Set("FUEL TANK LEFT MAIN CAPACITY", 200);
            SimConnectSimulator.Set("FUEL TANK RIGHT MAIN CAPACITY", 200);
            SimConnectSimulator.Set("PAYLOAD STATION WEIGHT:1", 170.0);
            SimConnectSimulator.Set("PAYLOAD STATION WEIGHT:2", 180.0);
            SimConnectSimulator.Set("PAYLOAD STATION WEIGHT:3", 60.0);
            Open();

            // The wait ends only when the polled third weight, 60, has replaced the flight model's
            // 50.
            Pump(() => sc.Current.PayloadWeights != null && sc.Current.PayloadWeights.Length == 3 && sc.Current.PayloadWeights[2] == 60);

            Assert.Equal("C25C", sc.Current.PlaneIcao);
            Assert.Equal("Asobo Studio", sc.Current.PlaneEditor);
            // PlaneAirPath is the aircraft folder name in upper case.
            Assert.Equal("ASOBO_CJ4", sc.Current.PlaneAirPath);
            // Station names are lower-cased with spaces removed, for example "Passenger Row 1"
            // becomes passengerrow1.
            Assert.Equal(new[] { "pilot:crew:170", "passengerrow1:pax:180", "frontbaggage:cargo:50" },
                sc.Current.Payloads.Select(p => $"{p.Name}:{p.Class}:{p.InitialValue}"));
            Assert.Equal(new[] { 170.0, 180.0, 60.0 }, sc.Current.PayloadWeights);
            // The third station's Value follows the polled 60, while its InitialValue keeps the
            // file's 50.
            Assert.Equal(60, sc.Current.Payloads[2].Value);
            Assert.Equal(new[] { "LeftMain:200", "RightMain:200" }, sc.Current.Tanks.Select(t => $"{t.Name}:{t.Capacity}"));
        }

        [Fact]
        public void IcaoFallsBackOnTheFirstWordOfUiType()
        {
            // Without icao_type_designator, "CJ4 Citation" yields the ICAO "CJ4".
            LooseAircraft("[GENERAL]\nui_type = \"CJ4 Citation\"\n");
            Open();
            Pump(() => sc.Current.PlaneIcao == "CJ4");
        }

        [Fact]
        public void IcaoComesFromThePackageArchiveWithoutALooseConfig()
        {
            // Only the aircraft folder exists, with no aircraft.cfg. The archive names both an ATC
            // model CJ4 and a designator C25C, and C25C is expected.
            Directory.CreateDirectory(Community + "/pkg\\SimObjects\\Airplanes/asobo_cj4");
            dir.Write("community/pkg/content/minimal.fsarchive", "{ \"AIRCRAFT.ATC_MODEL\" : \"CJ4\", \"AIRCRAFT.ICAO_TYPE_DESIGNATOR\" : \"C25C\" }");
            Open();
            Pump(() => sc.Current.PlaneIcao == "C25C");
        }

        [Fact]
        public void PauseEx1FlagsGiveUnpausedActiveOrStandardPause()
        {
            Open();
            // Flags 0, 4, 8 and 1 map in order to Unpaused, PausedActive, Paused and Paused.
            foreach (uint flags in new uint[] { 0, 4, 8, 1 }) SimConnectSimulator.SystemEvent("Pause_EX1", flags);
            SimConnectSimulator.SystemEvent("Paused");
            SimConnectSimulator.SystemEvent("SimStart");

            // PlaneChanged is filtered out because the loaded aircraft raises it on its own. The
            // later 200 ms of receiving proves that "Paused" and "SimStart" add no further events.
            Pump(() => events.Types().Count(t => t != FSEventType.PlaneChanged) == 4);
            Wait.For(sc.ReceiveSimConnectMessage, 200);

            Assert.Equal(new[] { FSEventType.Unpaused, FSEventType.PausedActive, FSEventType.Paused, FSEventType.Paused },
                events.Types().Where(t => t != FSEventType.PlaneChanged));
        }

        [Fact]
        public void AircraftAndSimulationRateChangesAreRaised()
        {
            Open();
            // The first PlaneChanged comes from the initial aircraft, so the title change below
            // must raise a second one.
            Pump(() => events.Count(FSEventType.PlaneChanged) > 0);
            SimConnectSimulator.Set("TITLE", "Airbus A320");
            SimConnectSimulator.Set("SIMULATION RATE", 2);

            Pump(() => events.Count(FSEventType.SimulationRate) > 0);

            Assert.Equal("Airbus A320", events.LastValue(FSEventType.PlaneChanged));
            // The rate change to 2 is raised exactly once.
            Assert.Equal(1, events.Count(FSEventType.SimulationRate));
            Assert.Equal(2, events.LastValue(FSEventType.SimulationRate));
        }

        [Theory]
        [InlineData("CRASH FLAG", FSEventType.Crashed)]
        [InlineData("IS SLEW ACTIVE", FSEventType.Slew)]
        public void CrashOrSlewDisconnects(string variable, FSEventType expected)
        {
            // The flag is set before Open, so the first poll already sees it.
            SimConnectSimulator.Set(variable, 1);
            Open();

            Pump(() => events.Count(expected) > 0);

            // SetPause transmits nothing, which shows the connector disconnected itself after the
            // event.
            sc.SetPause(true);
            Assert.Empty(SimConnectSimulator.TransmittedEvents);
        }

        [Fact]
        public void QuitRaisesSimStoppedAndDisconnects()
        {
            Open();
            // Quitting the simulator must raise SimStopped and leave the connector disconnected.
            SimConnectSimulator.Quit();
            Pump(() => events.Count(FSEventType.SimStopped) > 0);
            sc.SetPause(true);
            Assert.Empty(SimConnectSimulator.TransmittedEvents);
        }

        [Fact]
        public void PauseAndSimulationRateSendTheirSimEvents()
        {
            // With the polled rate at 8, the normal-rate call sends three SIM_RATE_DECR events.
            // SetSimulationRate(true) sends DECR and SetSimulationRate(false) sends INCR.
            SimConnectSimulator.Set("SIMULATION RATE", 8);
            Open();
            Pump(() => sc.Current.Sim.SimulationRate == 8);

            sc.SetPause(true);
            sc.SetPause(false);
            sc.SetStandardPause(true);
            sc.SetActivePause(false);
            Assert.True(sc.SetSimulationRate(true));
            Assert.True(sc.SetSimulationRate(false));
            Assert.True(sc.SetSimulationRateNormal());

            Assert.Equal(new[] { "PAUSE_ON:1", "PAUSE_OFF:0", "PAUSE_SET:1", "PAUSE_EX1_SET:0", "SIM_RATE_DECR:1", "SIM_RATE_INCR:1", "SIM_RATE_DECR:1", "SIM_RATE_DECR:1", "SIM_RATE_DECR:1" },
                SimConnectSimulator.TransmittedEvents.Select(e => $"{e.Name}:{e.Data}"));
        }

        [Fact]
        public void DateMessageEventsAndLoadsReachTheSimulator()
        {
            Open();
            // 5 March 2024 is sent as day 65: 31 days of January, 29 of February (a leap year) and
            // 5 more.
            sc.WriteDateAndTime(new DateTime(2024, 3, 5, 14, 30, 0));
            // TOGGLE_JETWAY is sent with data 0, and REQUEST_FUEL goes out as REQUEST_FUEL_KEY
            // carrying 5.
            sc.TransmitEvent(NOTIFICATION_GROUPS.Sim, TEvents.TOGGLE_JETWAY);
            sc.PTransmitEvent(TEvents.REQUEST_FUEL, 5);
            // The 200-character warning arrives cut to 128 characters. Warning maps to
            // PRINT_YELLOW and Info to PRINT_BLUE, each followed by the number passed in.
            sc.WriteMessage(new string('x', 200), MessageTypeEnum.Warning, 7);
            sc.WriteMessage("hello", MessageTypeEnum.Info, 5);
            sc.LoadFlight("c:\\flights\\a.flt");
            Assert.True(sc.LoadFlightPlan("c:\\plans\\b.pln"));
            Assert.True(sc.LoadWeatherTheme("Clear"));
            // The observation call records 5 before the METAR text.
            sc.SetMetar("LFPG 051200Z 27010KT CAVOK 15/05 Q1020");

            Assert.Equal(new[] { "ZULU_YEAR_SET:2024", "ZULU_DAY_SET:65", "ZULU_HOURS_SET:14", "ZULU_MINUTES_SET:30", "TOGGLE_JETWAY:0", "REQUEST_FUEL_KEY:5" },
                SimConnectSimulator.TransmittedEvents.Select(e => $"{e.Name}:{e.Data}"));
            Assert.Equal(new[] { "Text:PRINT_YELLOW:7:" + new string('x', 128), "Text:PRINT_BLUE:5:hello", "FlightLoad:c:\\flights\\a.flt",
                "FlightPlanLoad:c:\\plans\\b.pln", "WeatherSetModeTheme:Clear", "WeatherSetObservation:5:LFPG 051200Z 27010KT CAVOK 15/05 Q1020" },
                SimConnectSimulator.Calls);
            Assert.Equal("c:\\flights\\a.flt", SimConnectSimulator.FlightLoaded);
        }

        [Fact]
        public void VariableWritesAndMovePlaneReachTheUserAircraft()
        {
            Open();
            sc.WriteSimVar("LIGHT CABIN", "bool", 1);
            sc.WriteSimVar("GENERAL ENG THROTTLE LEVER POSITION:1", "percent", 50);
            // The lower-case name writes the same variable, so LIGHT CABIN ends at 0.
            sc.WriteSimVar("light cabin", "bool", 0);
            // DEFINITION.VelocityX lands in VELOCITY BODY X.
            sc.PSetData(DEFINITION.VelocityX, 12.5);
            Assert.True(sc.SetData(DEFINITION.PushbackWait, 1));
            // MovePlane writes latitude, longitude, altitude, course and speed to the five
            // variables checked below, in that order.
            Assert.True(sc.MovePlane(new GeoCoordinate(46, 7) { Altitude = 500, Course = 90, Speed = 120 }));

            Assert.Equal(0.0, SimConnectSimulator.Get("LIGHT CABIN"));
            Assert.Equal(50.0, SimConnectSimulator.Get("GENERAL ENG THROTTLE LEVER POSITION:1"));
            Assert.Equal(12.5, SimConnectSimulator.Get("VELOCITY BODY X"));
            Assert.Equal(1.0, SimConnectSimulator.Get("PUSHBACK WAIT"));
            Assert.Equal(new object[] { 46.0, 7.0, 500.0, 90.0, 120.0 },
                new[] { "PLANE LATITUDE", "PLANE LONGITUDE", "PLANE ALTITUDE", "PLANE HEADING DEGREES TRUE", "GROUND VELOCITY" }.Select(n => SimConnectSimulator.Get(n)));

            sc.Disconnect();
            // Once disconnected, SetData reports false instead of writing.
            Assert.False(sc.SetData(DEFINITION.PushbackWait, 0));
            // Connect alone, without Start, is enough for variable writes to work again.
            Assert.Equal("OK", sc.Connect());
            sc.WriteSimVar("LIGHT CABIN", "bool", 1);
            Assert.Equal(1.0, SimConnectSimulator.Get("LIGHT CABIN"));
        }

        /// <summary>
        /// Sets up three stations weighing 100, 200 and 300, a maximum gross weight of 5000 and
        /// 1000 of fuel. It waits until all three polled weights are present.
        /// </summary>
        void PollStations()
        {
            LooseAircraft("[GENERAL]\n");
            SimConnectSimulator.Set("PAYLOAD STATION COUNT", 3);
            SimConnectSimulator.Set("MAX GROSS WEIGHT", 5000);
            SimConnectSimulator.Set("FUEL TOTAL QUANTITY WEIGHT", 1000.0);
            for (int i = 1; i <= 3; i++) SimConnectSimulator.Set("PAYLOAD STATION WEIGHT:" + i, 100.0 * i);
            Open();
            Pump(() => sc.Current.PayloadWeights?.Length == 3 && sc.Current.PayloadWeights[2] == 300);
        }

        /// <summary>
        /// Reads the simulator's station weights back as objects, in station order 1 to 3.
        /// </summary>
        static IEnumerable<object> SimStationWeights => Enumerable.Range(1, 3).Select(i => SimConnectSimulator.Get("PAYLOAD STATION WEIGHT:" + i));

        [Fact]
        public void SetPayloadWritesEveryStationUnlessPastMaxGrossWeight()
        {
            PollStations();

            // A weight of 250.7 is stored as 250.
            Assert.Equal("OK", sc.SetPayload("frontbaggage", 250.7));
            Assert.Equal(new object[] { 100, 200, 250 }, SimStationWeights);

            // Stations of 100 and 200 plus 3800, with 1000 of fuel, total 5100, above the 5000
            // maximum. The station therefore keeps its 250.
            Assert.Equal("KO:Poids maxi.atteint", sc.SetPayload("frontbaggage", 3800));
            Assert.Equal(250, SimConnectSimulator.Get("PAYLOAD STATION WEIGHT:3"));

            // SetPayload2 accepts 3000 (total 4300) and refuses 6000 (total 7300). Current then
            // shows 3000 for the third station.
            Assert.Equal("OK", sc.SetPayload2("frontbaggage", 3000));
            Assert.Equal("KO:Poids maxi.atteint", sc.SetPayload2("frontbaggage", 6000));
            Assert.Equal(new[] { 100.0, 200.0, 3000.0 }, sc.Current.PayloadWeights);
        }

        [Fact]
        public void SecondSetPayloadKeepsTheStationTheFirstSet()
        {
            PollStations();
            Assert.Equal("OK", sc.SetPayload("passengerrow1", 440));
            // Setting frontbaggage must not reset passengerrow1, which keeps the 440 set before
            // it.
            Assert.Equal("OK", sc.SetPayload("frontbaggage", 1500));
            Assert.Equal(new object[] { 100, 440, 1500 }, SimStationWeights);
        }

        [Fact]
        public void AircraftSwitchReadsTheNewConfigAndRebuildsTheStations()
        {
            PollStations();
            // A second aircraft, asobo_tbm, gets its own editor and a fourth station, "Rear
            // Baggage".
            Directory.CreateDirectory(Community + "/pkg/SimObjects/Airplanes/asobo_tbm");
            dir.Write("community/pkg/SimObjects/Airplanes/asobo_tbm\\aircraft.CFG", "[GENERAL]\nui_createdby = \"Daher\"\n");
            dir.Write("community/pkg/simobjects/airplanes/asobo_tbm\\flight_model.cfg", FlightModel + "station_load.3 = \"40, 0, 0, 0, Rear Baggage, 4\"\n");
            SimConnectSimulator.AircraftLoaded = "SimObjects\\Airplanes\\asobo_tbm\\aircraft.CFG";
            SimConnectSimulator.Set("PAYLOAD STATION COUNT", 4);
            SimConnectSimulator.Set("PAYLOAD STATION WEIGHT:4", 40.0);
            // The title change, with the new path and station count, makes the connector reload
            // the config and rebuild its stations.
            SimConnectSimulator.Set("TITLE", "TBM 930");

            Pump(() => sc.Current.PayloadWeights.Length == 4 && sc.Current.PayloadWeights[3] == 40);

            Assert.Equal("Daher", sc.Current.PlaneEditor);
            Assert.Equal(new[] { "pilot", "passengerrow1", "frontbaggage", "rearbaggage" }, sc.Current.Payloads.Select(p => p.Name));
            // The rebuilt fourth station can be written by name and lands in PAYLOAD STATION
            // WEIGHT:4.
            Assert.Equal("OK", sc.SetPayload("rearbaggage", 90));
            Assert.Equal(90, SimConnectSimulator.Get("PAYLOAD STATION WEIGHT:4"));
        }

        [Fact]
        public void SetFuelSetsOneLevelOnEveryTank()
        {
            SimConnectSimulator.Set("FUEL TANK LEFT MAIN CAPACITY", 200);
            SimConnectSimulator.Set("FUEL TANK RIGHT MAIN CAPACITY", 200);
            Open();
            // The two seeded tanks of 200 give a FuelCapacity of 400.
            Pump(() => sc.Current.FuelCapacity() == 400);

            Assert.Equal("OK", sc.SetFuel(100));

            // 100 over a capacity of 400 gives a level of 0.25. EXTERNAL2 also gets 0.25 although
            // no capacity was seeded for it, so the one level is written to each tank.
            Assert.Equal(0.25, SimConnectSimulator.Get("FUEL TANK LEFT MAIN LEVEL"));
            Assert.Equal(0.25, SimConnectSimulator.Get("FUEL TANK EXTERNAL2 LEVEL"));
        }

        [Fact]
        public void SpawnedObjectGetsWaypointsAndIsDespawned()
        {
            Open();
            Assert.True(sc.SpawnObject(new Object2Spawn { Title = "Hot Air Balloon", Latitude = 45, Longitude = 5, Altitude = 1000, OnGround = 0, Airspeed = 20 }));
            // AiID stays 0 until the simulator has created the object.
            Pump(() => sc.AiID != 0);
            Assert.Equal("Hot Air Balloon", SimConnectSimulator.Get("TITLE", sc.AiID));

            var route = Enumerable.Range(0, 3).Select(i => new SpawnObjectWaypoint { Latitude = 45 + i, Longitude = 5, Altitude = 1000, KtsSpeed = 20.6 }).ToList();
            Assert.True(sc.SetSOWaypoints(sc.AiID, route));
            var sent = ((object[])SimConnectSimulator.Get("AI WAYPOINT LIST", sc.AiID)).Cast<SIMCONNECT_DATA_WAYPOINT>().ToList();
            // The last waypoint's flags differ from those of the first two.
            Assert.Equal(new uint[] { 0x100004, 0x100004, 0x500004 }, sent.Select(w => w.Flags));
            Assert.Equal(new[] { 45.0, 46.0, 47.0 }, sent.Select(w => w.Latitude));
            // A KtsSpeed of 20.6 arrives as 20.
            Assert.Equal(20, sent[0].ktsSpeed);
            // A second call with two waypoints replaces the list instead of appending to it.
            Assert.True(sc.SetSOWaypoints(sc.AiID, route.Take(2).ToList()));
            Assert.Equal(new[] { 45.0, 46.0 }, ((object[])SimConnectSimulator.Get("AI WAYPOINT LIST", sc.AiID)).Cast<SIMCONNECT_DATA_WAYPOINT>().Select(w => w.Latitude));

            Assert.True(sc.DespawnLastObject());
            // DespawnLastObject removes the object held in AiID and nothing else.
            Assert.Equal(new[] { sc.AiID }, SimConnectSimulator.RemovedObjects);
        }

        [Fact]
        public void TrafficSpawnIsAssignedByRequestIdThenMovedAndRemoved()
        {
            var assigned = new List<TrafficObjectAssignedArgs>();
            sc.TrafficObjectAssigned += (s, e) => assigned.Add(e);
            Open();

            Assert.True(sc.SpawnTrafficAircraft("Airbus A320", "F-ABCD", 45, 5, 3000, 0, 0, 90, 250, false, 1005));
            Assert.True(sc.SpawnTrafficAircraft("Airbus A320", "F-WXYZ", 45, 5, 3000, 0, 0, 90, 250, false, 5));
            // Of the two spawns, only the one with request id 1005 raises an assignment. The extra
            // 100 ms of receiving confirms that no second one follows.
            Pump(() => assigned.Count == 1);
            Wait.For(sc.ReceiveSimConnectMessage, 100);
            uint id = assigned.Single().ObjectId;
            Assert.Equal(1005u, assigned[0].RequestId);
            // The registration passed to the spawn call becomes the object's ATC ID.
            Assert.Equal("F-ABCD", SimConnectSimulator.Get("ATC ID", id));

            Assert.True(sc.MoveTrafficAircraft(id, new TrafficInjectionData { Latitude = 45.1, Longitude = 5.1, Altitude = 3100, OnGround = 0 }));
            // The velocity update writes world velocity components to the traffic object, not to
            // the user aircraft.
            sc.UpdateTrafficAircraftVelocity(id, new TrafficVelocityData { VelocityWorldX = 3, VelocityWorldZ = 4, GroundVelocity = 300 });
            Assert.Equal(45.1, SimConnectSimulator.Get("PLANE LATITUDE", id));
            Assert.Equal(0, SimConnectSimulator.Get("SIM ON GROUND", id));
            Assert.Equal(3.0, SimConnectSimulator.Get("VELOCITY WORLD X", id));

            sc.RemoveTrafficAircraft(id);
            Assert.Contains(id, SimConnectSimulator.RemovedObjects);
        }

        [Fact]
        public void PeriodicRefreshArrivesThroughDataReceived()
        {
            var received = new List<FSDataReceived>();
            sc.DataReceived += (s, e) => received.Add(e);
            SimConnectSimulator.Set("PLANE HEADING DEGREES TRUE", 123.0);
            SimConnectSimulator.Set("PUSHBACK STATE", 3);
            Open();

            Pump(() => received.Any(r => r.Request == DATA_REQUESTS.RefreshDataRequest));

            // The record's first data element is read as a RefreshDataStruct.
            var refresh = (RefreshDataStruct)((SIMCONNECT_RECV_SIMOBJECT_DATA)received.First(r => r.Request == DATA_REQUESTS.RefreshDataRequest).Data).dwData[0];
            Assert.Equal(123.0, refresh.trueHeading);
            Assert.Equal(3u, refresh.pushbackState);
            // The exit-type request also arrives through DataReceived.
            Assert.Contains(received, r => r.Request == DATA_REQUESTS.ExitTypeRequest);
        }

        [Fact]
        public void MobiFlightBridgeRegistersSubscribesAndSendsCommands()
        {
            double got = 0, other = 0;
            Open();
            sc.MobiFlight.RegisterLVar("A32NX_X", v => got = v);
            // Registering the first variable makes the bridge send an "MF.Clients.Add." command
            // naming its client.
            Pump(() => AreaText("MobiFlight.Command").StartsWith("MF.Clients.Add."));

            // The bridge answers the client by the name it registered under.
            string client = AreaText("MobiFlight.Command").Substring("MF.Clients.Add.".Length);
            // Answering with the Finished response is what makes the bridge ready and sends the
            // queued variable subscription.
            SimConnectSimulator.WriteClientData("MobiFlight.Response", Encoding.UTF8.GetBytes($"MF.Clients.Add.{client}.Finished\0"));
            Pump(() => sc.MobiFlight.IsReady);
            Assert.Equal("MF.SimVars.Add.(L:A32NX_X, Number)", AreaText(client + ".Command"));
            // Client data for the variables area is a float per subscribed variable, and 3.5
            // reaches the first callback.
            SimConnectSimulator.WriteClientData(client + ".LVars", BitConverter.GetBytes(3.5f));
            Pump(() => got == 3.5);

            sc.MobiFlight.SetLVar("A32NX_Y", 1.5);
            // SetLVar and Execute each overwrite the client's command area with an
            // "MF.SimVars.Set." command.
            Assert.Equal("MF.SimVars.Set.1.5 (>L:A32NX_Y, Number)", AreaText(client + ".Command"));
            sc.MobiFlight.Execute("1 (>K:TOGGLE_BEACON_LIGHTS)");
            Assert.Equal("MF.SimVars.Set.1 (>K:TOGGLE_BEACON_LIGHTS)", AreaText(client + ".Command"));

            sc.MobiFlight.ClearLVars();
            sc.MobiFlight.RegisterLVar("B", v => other = v);
            // After ClearLVars, the first value slot feeds the newly registered B. The old
            // callback stays at 3.5.
            SimConnectSimulator.WriteClientData(client + ".LVars", BitConverter.GetBytes(7f));
            Pump(() => other == 7);
            Assert.Equal(3.5, got);
        }
    }
}
