/*
 * Tests the mission and fleet model types: serialising mission data through LMission.Mdata and
 * JSON files, and the fixed text formats of Waypoint, SCPlane and LandingDetail. It also checks
 * SCPlane/SPlane conversion and the FlightLog header. Sample builds one small mission that the
 * round-trip tests reuse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GeoCoordinatePortable;
using WCoreWS.Models;
using WMission;
using Xunit;

namespace SimLayer.Tests
{
    public class MissionModelTests
    {
        /// <summary>
        /// One waypoint at 45,5 and one running event with a single message action are enough to
        /// check nested lists after a round trip.
        /// </summary>
        static MissionData Sample()
        {
            var data = new MissionData { MissionId = 7 };
            data.Waypoints.Add(new Waypoint { Label = "WP1", Geo = new GeoCoordinate(45, 5) { Altitude = 1000 } });
            var ev = new Event { Label = "E1", isRunning = true };
            ev.Actions.Add(new WMission.Action { Type = ActionType.Message, Value = "hello" });
            data.Events.Add(ev);
            return data;
        }

        [Fact]
        public void MissionDataRoundTripsThroughMdata()
        {
            // A new LMission already exposes non-null Mdata, even before any data is assigned.
            var mission = new LMission();
            Assert.NotNull(mission.Mdata);
            mission.data = Sample();

            var back = new LMission(mission.Mdata).data;

            Assert.Equal(7, back.MissionId);
            Assert.Equal(45, back.Waypoints[0].Geo.Latitude);
            Assert.Equal("hello", back.Events[0].Actions[0].Value);
            // isRunning comes back false after the round trip, so runtime state is not kept in
            // Mdata.
            Assert.False(back.Events[0].isRunning);
        }

        [Fact]
        public void SaveThenLoadFromFileUnderTheDocumentsFolder()
        {
            using var dir = new TempDir();
            string home = Environment.GetEnvironmentVariable("HOME");
            Directory.CreateDirectory(Path.Combine(dir.Path, "home", "Documents"));
            // HOME is pointed at the temp folder, so the MyDocuments path that Save resolves falls
            // under dir. The finally block restores it for the other tests.
            Environment.SetEnvironmentVariable("HOME", Path.Combine(dir.Path, "home"));
            try
            {
                var mission = new LMission { Id = 5, Title = "Alps" };
                Assert.True(mission.Save(Sample()));
                string missions = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\SmartCIP\\ApplicationData\\Missions\\";
                Assert.True(Directory.Exists(missions + "Mission_5"));
                // The file is found by searching the whole temp tree for a path ending in the
                // mission folder and file name, since the written path joins segments with
                // backslashes.
                string file = Directory.GetFiles(dir.Path, "*", SearchOption.AllDirectories).Single(f => f.EndsWith("Mission_5\\mission_5.json"));

                LMission loaded = LMission.LoadFromFile(file);

                Assert.Equal("Alps", loaded.Title);
                Assert.Equal("WP1", loaded.data.Waypoints[0].Label);
                // A missing file makes LoadFromFile return null rather than throw.
                Assert.Null(LMission.LoadFromFile(file + ".missing"));

                // A directory is created at the path the JSON file would take, so Save for mission
                // 6 cannot write and returns false.
                Directory.CreateDirectory(missions + "Mission_6\\mission_6.json");
                Assert.False(new LMission { Id = 6 }.Save(Sample()));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }

        [Fact]
        public void WaypointTextRoundsAltitudeSpeedAndCourse()
        {
            // The invariant culture fixes the decimal separator that ToString uses. It applies to
            // the current thread for the rest of this test.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var wp = new Waypoint { Label = "WP", Geo = new GeoCoordinate(45.5, 5.25) { Altitude = 1000.4, Speed = 120.6, Course = 90.2 }, GroundAltitude = 300.4, IAS = 110, MnFromTakeoff = 12 };
            // Latitude and longitude keep ten decimals. Altitude, ground speed, heading and ground
            // altitude are rounded: 1000.4 gives 1000, 120.6 gives 121 and 90.2 gives 90.
            // MnFromTakeoff appears alone on the last line.
            Assert.Equal("WP\r\nLatitude:45.5000000000\r\nLongitude:5.2500000000\r\nAltitude:1000\r\nGSpeed:121\r\nHeading:90\r\nGroundAltitude:300\r\nIAS:110\r\n12\r\n", wp.ToString());
        }

        static SCPlane Plane() => new SCPlane
        {
            Icao = "B738", Title = "boeing", Speed = 450, Range = 3000, Simu = Simulator.FS2020, CalsarioId = 12,
            Categorie = 'A', Passengers = 180, StartOverride = true, Coefminparnm = 1.5m,
            Activities = new List<Activity> { Activity.Cargo },
        };

        [Fact]
        public void SCPlaneTextHasElevenFields()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The eleven fields are separated by semicolons. The title is upper-cased ("BOEING")
            // and Coefminparnm is printed with four decimals.
            Assert.Equal("B738;BOEING;450;3000;FS2020;12;A;180;True;False;1.5000", Plane().ToString());
        }

        [Fact]
        public void SPlaneConversionsCopyFieldsAndShareActivities()
        {
            SCPlane plane = Plane();
            SPlane old = SCPlane.ToSPlane(plane);
            Assert.Equal("BOEING", old.Title);
            Assert.Equal(180, old.Passengers);
            // The Activities list is shared by reference, not copied, so changing it on one object
            // is seen on the other.
            Assert.Same(plane.Activities, old.Activities);

            old.Title = "airbus";
            SCPlane back = SCPlane.FromSPlane(old);
            Assert.Equal("AIRBUS", back.Title);
            Assert.Equal(Simulator.FS2020, back.Simu);
            Assert.True(back.StartOverride);
            // Coefminparnm comes back as 0m, so the coefficient does not survive the SPlane round
            // trip while Simu and StartOverride do.
            Assert.Equal(0m, back.Coefminparnm);
        }

        [Fact]
        public void FlightLogHeaderKeepsTheScheduledFlightInTheOldShape()
        {
            var flight = new ScheduleFlightData { curPlaneICAO = "B738", selectedPlane = Plane(), circuitId = 42, isSimbrief = true, bonus = 3 };

            // The header keeps the scheduled flight with its selected plane. Records and Landings
            // start empty.
            var log = new FlightLog(flight);

            Assert.Equal("B738", log.Header.Flight.curPlaneICAO);
            Assert.Equal("B738", log.Header.Flight.selectedPlane.Icao);
            Assert.Equal(42, log.Header.Flight.circuitId);
            Assert.Equal(3, log.Header.Flight.bonus);
            Assert.Empty(log.Records);
            Assert.Empty(log.Header.Landings);
        }

        [Fact]
        public void LandingDetailText()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var landing = new LandingDetail { LandedTime = new DateTime(2024, 3, 5, 10, 20, 30), ICAO = "LFPG", Runway = "27L", Speed = 130, VS = -150, Latitude = 49, Longitude = 2.5, Heading = 270 };
            // Under the invariant culture the time is written day/month/two-digit year, followed
            // by the remaining fields separated by spaces.
            Assert.Equal("05/03/24 10:20:30 LFPG 27L 130 -150 49 2.5 270", landing.ToString());
        }
    }
}
