/*
 * Tests the FSUIPC connector FSP3D against an in-process FSUIPCSimulator. Each test first writes
 * raw offset values with Poke, then opens the connector and waits with Until for its polled
 * Current snapshot or for raised events. Controls are checked the other way round: the connector
 * writes offsets and Peek reads them back. The simulator is static and shared, so the constructor
 * and Dispose both reset it around every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CFSUIPC;
using FSUIPC;
using GeoCoordinatePortable;
using PrilaVex;
using Xunit;

namespace SimLayer.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which keeps them from racing on the
    /// static FSUIPCSimulator.
    /// </summary>
    [Collection("FSUIPC")]
    public class FsuipcTests : IDisposable
    {
        readonly TempDir dir = new TempDir();
        readonly EventLog events = new EventLog();
        /// <summary>
        /// Stays null until Open runs, which is why Dispose disconnects it with ?.
        /// </summary>
        FSP3D fs;

        public FsuipcTests()
        {
            // Every test starts from a blank simulator. The version offset is set to 8, which
            // SimulatorTypeComesFromTheVersions... shows is read as FSX, and the aircraft title is
            // set to "Cessna 172", which becomes Sim.PlaneName.
            FSUIPCSimulator.Reset();
            Poke<short>(0x3308, 8);
            Poke(0x3D00, "Cessna 172", 256);
        }

        public void Dispose()
        {
            fs?.Disconnect();
            FSUIPCSimulator.Reset();
            dir.Dispose();
        }

        /// <summary>The simulator writes an offset, as any FSUIPC client can.</summary>
        static void Poke<T>(int address, T value, int length = 0)
        {
            FSUIPCConnection.Open();
            // Strings need an explicit byte length, such as 256 for titles or 16 for station
            // names. Numeric types take their size from T.
            var offset = length > 0 ? new Offset<T>("sim", address, length) : new Offset<T>("sim", address);
            offset.Value = value;
            // Offsets are created in the "sim" group, so only that group is processed. Other
            // offsets declared by the connector are left out of this write.
            FSUIPCConnection.Process("sim");
        }

        static T Peek<T>(int address, int length = 0)
        {
            FSUIPCConnection.Open();
            var offset = length > 0 ? new Offset<T>("peek", address, length) : new Offset<T>("peek", address);
            // Processing the "peek" group reads the current value of the offset into offset.Value.
            FSUIPCConnection.Process("peek");
            return offset.Value;
        }

        static void Station(int i, double weight, string name)
        {
            // Stations are 48 bytes apart from 0x1400. A double weight sits at the start and a
            // 16-byte name at +32, so station 1's weight is at 0x1430, as the payload test peeks.
            Poke(0x1400 + 48 * i, weight);
            Poke(0x1400 + 48 * i + 32, name, 16);
        }

        void Open(SimType type = SimType.FSX)
        {
            // The sim folder is set before Connect, so aircraft.cfg lookups under dir/sim are
            // resolved from the first poll.
            fs = new FSP3D(type);
            fs.SetSimFolder(dir.Path + "/sim");
            events.Listen(fs);
            Assert.Equal("OK", fs.Connect());
        }

        /// <summary>
        /// Passes a no-op pump, so these waits depend on the connector refreshing Current by itself
        /// once connected.
        /// </summary>
        static void Until(Func<bool> condition) => Wait.Until(() => { }, condition);

        [Fact]
        public void ConnectPollsPositionSpeedsWeightsFuelStationsTransponderAndTime()
        {
            // Latitude is stored as degrees * 10001750 * 2^32 / 90, so 45.5 in gives PlaneLatitude
            // 45.5. Longitude below uses degrees * 2^64 / 360.
            Poke(0x560, (long)(45.5 * 10001750.0 * 65536.0 * 65536.0 / 90.0));
            Poke(0x568, (long)(7.25 * 65536.0 * 65536.0 * 65536.0 * 65536.0 / 360.0));
            // Altitude is metres in the high 32 bits: 1000 m reads back as 3281 ft.
            Poke(0x570, 1000L << 32);
            // IAS and TAS are knots * 128, so 120*128 reads back as 120.
            Poke(0x2BC, 120 * 128);
            Poke(0x2B8, 130 * 128);
            // Ground speed is m/s * 65536: 100 m/s gives 194.38 kt.
            Poke(0x2B4, 100 * 65536);
            // Vertical speed is m/s * 256: 5 m/s gives 984 ft/min.
            Poke(0x2C8, 5 * 256);
            Poke(0x126C, 800);
            Poke(0x30C0, 2300.5);
            Poke(0x1334, 2550 * 256);
            Poke(0xB80, 20); Poke(0xB98, 20);
            // Tank levels use 8388608 as full. One tank is half full and one full, and both have
            // capacity 20, so FuelTotalQuantity is 20*0.5 + 20*1 = 30 and FuelCapacity is 40.
            Poke(0xB7C, 8388608 / 2); Poke(0xB94, 8388608);
            Poke(0x918, 10.0); Poke(0x9B0, 20.0); Poke(0xA48, 30.0); Poke(0xAE0, 40.0);
            // The transponder is BCD, so 0x1200 reads as 1200 (and 0x7000 as 7000 in a later
            // test).
            Poke<short>(0x354, 0x1200);
            // Sea-level pressure is hPa * 16: 16212 / 16 = 1013.25.
            Poke<short>(0xEC6, 16212);
            // Hour, minute, second, day of year and year. Day 65 of leap year 2024 is 5 March,
            // giving 2024-03-05 14:30:15.
            Poke<byte>(0x23B, 14); Poke<byte>(0x23C, 30); Poke<byte>(0x23A, 15); Poke<short>(0x23E, 65); Poke<short>(0x240, 2024);
            Poke(0x13FC, 2);
            Station(0, 170, "Pilot");
            Station(1, 95.5, "Rear Pax");
            Open();

            // Waits on the zulu year so that every other polled value from the same cycle is in
            // place before the asserts.
            Until(() => fs.Current.FSZuluTime.Year == 2024);

            SimData d = fs.Current;
            Assert.Equal(45.5, d.Plane.PlaneLatitude, 6);
            Assert.Equal(7.25, d.Plane.PlaneLongitude, 6);
            Assert.Equal(3281, d.Plane.PlaneAltitude);
            Assert.Equal(new[] { 120, 130, 194.38, 984 }, new[] { d.Plane.IAS, d.Plane.Tas, Math.Round(d.Plane.GroundVelocity, 2), d.Plane.Vs });
            Assert.Equal(800, d.Sim.FuelTotalQuantityWeight);
            Assert.Equal(2300.5, d.Sim.TotalWeight);
            Assert.Equal(2550, d.Sim.MaxGrossWeight);
            Assert.Equal(30, d.Plane.FuelTotalQuantity);
            Assert.Equal(40, d.FuelCapacity());
            Assert.Equal(new[] { 1013.25, 29.92 }, new[] { d.Plane.SeaLevelPressure, Math.Round(d.Plane.AmbientPressure, 2) });
            Assert.Equal(new[] { 10.0, 20.0, 30.0, 40.0 }, new[] { d.Plane.RecipEngFuelFlow1, d.Plane.RecipEngFuelFlow2, d.Plane.RecipEngFuelFlow3, d.Plane.RecipEngFuelFlow4 });
            Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 15), d.FSZuluTime);
            // Station names come back lowercased with a class attached: "Pilot" becomes pilot:crew
            // and "Rear Pax" becomes rear pax:pax.
            Assert.Equal(new[] { "pilot:crew", "rear pax:pax" }, d.Payloads.Select(p => $"{p.Name}:{p.Class}"));
            Assert.Equal(new[] { 170, 95.5 }, d.PayloadWeights);
            Assert.Equal(SimType.FSX, d.simType);
        }

        [Fact]
        public void AglIsHeightAboveTheLastGroundDatum()
        {
            // The on-ground flag is set while the radio height reads 2 m (metres * 65536).
            Poke<short>(0x366, 1);
            Poke(0x31E4, 2u << 16);
            Open();
            Until(() => fs.Current.Sim.SimOnGround);

            Poke<short>(0x366, 0);
            Poke(0x31E4, 100u << 16);
            // Once airborne at 100 m, AGL is measured from the height seen on the ground: (100 -
            // 2) m * 3.28084 is 321.5, reported as 321 ft.
            Until(() => fs.Current.Plane.PlaneAltAboveGround == 321);
        }

        [Fact]
        public void AircraftWithNoStationsIsStillPolled()
        {
            // No station count is poked, so the aircraft has zero stations. Polling must still
            // fill the transponder while Payloads stays empty.
            Poke<short>(0x354, 0x7000);
            Open();
            Until(() => fs.Current.NavCom.Transponder == 7000);
            Assert.Empty(fs.Current.Payloads);
        }

        [Fact]
        public void SimulatorTypeComesFromTheVersionsAndXPlaneReportsVersion11()
        {
            // Sim type is re-read on every poll: 10 gives FS2020 and 8 gives FSX. A version string
            // at 0x6F03 switches it to XPlane and sets SimulatorVersion to 11.
            Poke<short>(0x3308, 10);
            Open();
            Until(() => fs.Current.simType == SimType.FS2020);
            Poke<short>(0x3308, 8);
            Until(() => fs.Current.simType == SimType.FSX);
            Poke(0x6F03, "2.0.4", 8);
            Until(() => fs.Current.simType == SimType.XPlane);
            Until(() => fs.Current.SimulatorVersion == 11);
        }

        [Fact]
        public void XPlaneAircraftNameAndIcaoComeFromItsAcfFile()
        {
            // The .acf path is written to 0x3C00. Its "P acf/_ICAO" and "P acf/_name" lines supply
            // PlaneIcao and PlaneName.
            string acf = dir.Write("aircraft/cessna/c172.acf", "I\n1000 Version\nP acf/_ICAO C172\nP acf/_name Cessna Skyhawk\n");
            Poke(0x3C00, acf, 256);
            Poke(0x6F03, "2.0.4", 8);
            Open(SimType.XPlane);

            Until(() => fs.Current.isFullLoaded && fs.Current.PlaneIcao == "C172");
            Assert.Equal("Cessna Skyhawk", fs.Current.Sim.PlaneName);
            // AircraftName2 is the aircraft's parent folder name ("cessna") in upper case.
            Assert.Equal("CESSNA", fs.Current.AircraftName2);
        }

        [Fact]
        public void AircraftEditorComesFromTheConfigBesideTheAirFile()
        {
            // The .air file is located under the sim folder, and the ui_createdby value of the
            // aircraft.cfg next to it becomes PlaneEditor.
            dir.Write("sim\\SimObjects\\Airplanes/c172/C172.air", "");
            dir.Write("sim\\SimObjects\\Airplanes/c172/aircraft.cfg", "[GENERAL]\nui_createdby = \"Textron\"\n");
            Poke(0x3C00, "C172", 256);
            Open();

            Until(() => fs.Current.PlaneEditor == "Textron");
            Assert.Equal("Textron", fs.GetPlaneEditor());
        }

        [Fact]
        public void StopHaltsThePollAndStartResumesIt()
        {
            Open();
            Until(() => events.Count(FSEventType.PlaneChanged) == 1);
            fs.Stop();
            Poke(0x3D00, "Beech Baron", 256);
            // Waits 1.5 s with polling stopped: the new title must not raise a second PlaneChanged
            // until Start is called.
            Wait.For(() => { }, 1500);
            Assert.Equal(1, events.Count(FSEventType.PlaneChanged));
            fs.Start();
            Until(() => events.Count(FSEventType.PlaneChanged) == 2);
        }

        [Fact]
        public void ConnectionLossIsRaisedOnce()
        {
            Open();
            Until(() => fs.Current.Sim.PlaneName == "Cessna 172");
            // Stopping the simulator must raise SimStopped. The 2.2 s wait then checks that later
            // failed polls do not raise it again.
            FSUIPCSimulator.Running = false;
            Until(() => events.Count(FSEventType.SimStopped) == 1);
            Wait.For(() => { }, 2200);
            Assert.Equal(1, events.Count(FSEventType.SimStopped));
        }

        [Fact]
        public void CrashIsRaisedOnceAndSlewEveryTick()
        {
            // The crash flag raises Crashed only once while it stays set.
            Poke<short>(0x840, 1);
            Open();
            Until(() => events.Count(FSEventType.Crashed) == 1);
            Wait.For(() => { }, 1500);
            Assert.Equal(1, events.Count(FSEventType.Crashed));

            Poke<short>(0x840, 0);
            Poke<short>(0x5DC, 1);
            // Slew, by contrast, is raised on every poll while active, so a second event arrives
            // without any new write.
            Until(() => events.Count(FSEventType.Slew) == 2);
        }

        [Fact]
        public void NewAircraftAndPauseChangesAreRaised()
        {
            Open();
            Until(() => events.Count(FSEventType.PlaneChanged) == 1);
            Poke(0x3D00, "Beech Baron", 256);
            // A title change and the pause flag in the same cycle must each raise their own event.
            Poke<short>(0x264, 1);
            Until(() => events.Count(FSEventType.Paused) == 1 && events.Count(FSEventType.PlaneChanged) == 2);
            Poke<short>(0x264, 0);
            Until(() => events.Count(FSEventType.Unpaused) == 1);
            Assert.Equal("Beech Baron", events.LastValue(FSEventType.PlaneChanged));
        }

        [Fact]
        public void ControlsWriteTheirOffsets()
        {
            // The simulation rate is stored as rate * 256: 4*256 reads as 4.
            Poke<short>(0xC1A, 4 * 256);
            Open();
            Until(() => fs.Current.Sim.SimulationRate == 4);

            fs.SetPause(true);
            Assert.Equal(1, Peek<short>(0x262));
            // SetSimulationRate(true) halves the rate (1024 to 512) and false doubles it.
            // SetSimulationRateNormal writes 256, which is 1x.
            Assert.True(fs.SetSimulationRate(true));
            Assert.Equal(512, Peek<short>(0xC1A));
            Until(() => fs.Current.Sim.SimulationRate == 2);
            Assert.True(fs.SetSimulationRate(false));
            Assert.Equal(1024, Peek<short>(0xC1A));
            Assert.True(fs.SetSimulationRateNormal());
            Assert.Equal(256, Peek<short>(0xC1A));
            // 128 is read as rate 0. Doubling from there writes 256, so the false branch also
            // lifts a sub-1x rate back to normal.
            Poke<short>(0xC1A, 128);
            Until(() => fs.Current.Sim.SimulationRate == 0);
            Assert.True(fs.SetSimulationRate(false));
            Assert.Equal(256, Peek<short>(0xC1A));

            // The 200-character text is cut to the 128 bytes of 0x3380, and the duration 6 lands
            // in 0x32FA.
            fs.WriteMessage(new string('m', 200), MessageTypeEnum.Info, 6);
            Assert.Equal(new string('m', 128), Peek<string>(0x3380, 128));
            Assert.Equal(6, Peek<short>(0x32FA));
            fs.SetMetar("EGLL 051200Z 24015KT 9999 FEW030 12/06 Q1012");
            Assert.Equal("EGLL 051200Z 24015KT 9999 FEW030 12/06 Q1012", Peek<string>(0xB000, 4096));
            fs.LoadFlight("c:\\flights\\x.flt");
            Assert.Equal("c:\\flights\\x.flt", Peek<string>(0x3F04, 252));

            // Beacon writes its control number to 0x3110. TOGGLE_JETWAY leaves 0x3110 unchanged,
            // and sending it through a fresh FSUIPCData returns false.
            fs.PTransmitEvent(TEvents.Beacon, 0);
            Assert.Equal(66096, Peek<int>(0x3110));
            fs.PTransmitEvent(TEvents.TOGGLE_JETWAY, 0);
            Assert.Equal(66096, Peek<int>(0x3110));
            fs.WriteFSUIPC_FailureFlaps(true);
            Assert.Equal(255, Peek<byte>(0x32F8));
            Assert.False(new FSUIPCData().SendFSControl(TEvents.TOGGLE_JETWAY));
        }

        [Fact]
        public void DateAndTimeAreWrittenToTheZuluOffsets()
        {
            Open();
            fs.WriteDateAndTime(new DateTime(2024, 12, 31, 23, 59, 0));
            Until(() => fs.Current.FSZuluTime == new DateTime(2024, 12, 31, 23, 59, 0));
        }

        [Fact]
        public void PayloadFuelAndPositionAreWritten()
        {
            Poke(0x13FC, 2);
            Station(0, 170, "Pilot");
            Station(1, 95.5, "Rear Pax");
            // Only the first tank's capacity is set to 40, which is enough for FuelCapacity() to
            // reach 40 before SetFuel scales against it.
            Poke(0xB78, 40);
            Open();
            Until(() => fs.Current.Payloads.Count == 2 && fs.Current.FuelCapacity() == 40);

            Assert.Equal("OK", fs.SetPayload("rear pax", 120));
            Assert.Equal(120, Peek<double>(0x1430));
            // Station lookup is by the lowercased name, and an unknown name returns "KO".
            Assert.Equal("KO", fs.SetPayload("galley", 10));
            Assert.Equal("OK", fs.SetFuel(20));
            // 20 of 40 capacity is half full, so both level offsets get 8388608 / 2 = 4194304.
            Assert.Equal(new[] { 4194304, 4194304 }, new[] { Peek<int>(0xB74), Peek<int>(0xBA4) });

            Assert.True(fs.MovePlane(new GeoCoordinate(46, 8) { Altitude = 500, Course = 90, Speed = 100 }));
            Assert.Equal(46, new FsLatitude(Peek<long>(0x560)).DecimalDegrees, 6);
            Assert.Equal(8, new FsLongitude(Peek<long>(0x568)).DecimalDegrees, 6);
            Assert.Equal(500L << 32, Peek<long>(0x570));
            // MovePlane writes latitude and longitude in the same encodings that were read,
            // altitude as metres << 32, and speed 100 at 0x558. The next poll reflects the new
            // latitude.
            Assert.Equal(100, Peek<int>(0x558));
            Until(() => Math.Abs(fs.Current.Plane.PlaneLatitude - 46) < 1e-6);
        }

        [Fact]
        public void XPlaneDatarefAndCommandGoOverUdp()
        {
            Poke(0x6F03, "2.0.4", 8);
            // Binds the local X-Plane UDP port first, so the datagrams the connector sends can be
            // caught. The 5 s timeout stops Receive from hanging.
            using var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 49000));
            listener.Client.ReceiveTimeout = 5000;
            Open(SimType.XPlane);
            var from = new IPEndPoint(IPAddress.Any, 0);

            fs.WriteXPDataref("sim/cockpit/electrical/beacon_lights_on", 1);
            byte[] dref = listener.Receive(ref from);
            // A DREF packet is 509 bytes: "DREF\0", a 4-byte float value at offset 5, then the
            // dataref name padded with zeros to 500 bytes.
            Assert.Equal(509, dref.Length);
            Assert.Equal("DREF\0", Encoding.ASCII.GetString(dref, 0, 5));
            Assert.Equal(1f, BitConverter.ToSingle(dref, 5));
            Assert.Equal("sim/cockpit/electrical/beacon_lights_on", Encoding.ASCII.GetString(dref, 9, 500).TrimEnd('\0'));

            using var client = new XPlaneUdpClient("127.0.0.1", 49000);
            client.SendCommand("sim/operation/pause_toggle");
            // CMND packets have no padding: "CMND\0" followed directly by the command path.
            Assert.Equal("CMND\0sim/operation/pause_toggle", Encoding.ASCII.GetString(listener.Receive(ref from)));
        }
    }
}
