/*
 * Unit tests that pin down how SimData derives passenger counts, cargo, engine state, sim date,
 * fuel and tank lists from raw sim fields, and how AircraftCfg parses cfg files. Tests that read
 * files write them into a TempDir first, then point SimData.PlaneAirData at the aircraft.cfg path.
 * Each expected value is worked from its inputs, so a changed rule shows as a specific number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrilaVex;
using Xunit;

namespace SimLayer.Tests
{
    public class SimDataTests
    {
        [Fact]
        public void AircraftCfgReadsSectionsSkipsCommentsAndStripsQuotes()
        {
            using var dir = new TempDir();
            // Covers the parser's edge cases: lines starting with a semicolon, even indented, are
            // skipped; a line without an equals sign is dropped; a key before any section gets an
            // empty section.
            string file = dir.Write("aircraft.cfg", "; comment\ntop=1\n[General]\natc_type = \"Cessna\"\n  ; indented\nno equal sign\n[FUEL]\nLeftMain = 1, 2\na=b=c\n");

            var items = AircraftCfg.FromFile(file).Select(x => $"{x.Section}|{x.Key}|{x.Value}").ToList();

            // Quotes around a value are removed, and "a=b=c" is expected to give the value "b",
            // not "b=c".
            Assert.Equal(new[] { "|top|1", "General|atc_type|Cessna", "FUEL|LeftMain|1, 2", "FUEL|a|b" }, items);
            // A missing file yields an empty sequence instead of throwing.
            Assert.Empty(AircraftCfg.FromFile(dir.Path + "/missing.cfg"));
        }

        [Fact]
        public void PassengersAreRoundedUpPerPaxStationAndCargoSumsEveryStation()
        {
            var data = new SimData(SimType.FS2020);
            data.Payloads = new List<Cpayload>
            {
                new Cpayload { Class = "pax", Value = 400 },
                new Cpayload { Class = "pax", Value = 185 },
                new Cpayload { Class = "crew", Value = 170 },
                new Cpayload { Class = "cargo", Value = 100 },
            };
            // The two pax stations (400 and 185) give 4 passengers in total; the crew station does
            // not count.
            Assert.Equal(4, data.GetPassengers());
            // Cargo is every station summed regardless of class: 400 + 185 + 170 + 100 = 855.
            Assert.Equal(855, data.GetCargo());
        }

        [Fact]
        public void EnginesAreOnFromATotalFlowOfTwo()
        {
            var data = new SimData(SimType.P3D);
            data.Plane.RecipEngFuelFlow1 = data.Plane.RecipEngFuelFlow2 = data.Plane.RecipEngFuelFlow3 = data.Plane.RecipEngFuelFlow4 = 0.5;
            // Four flows of 0.5 total 2.0, the threshold for on; dropping one to 0.4 gives 1.9,
            // which is off.
            Assert.True(data.isEnginesOn());
            data.Plane.RecipEngFuelFlow4 = 0.4;
            Assert.False(data.isEnginesOn());
            data.Plane.RecipEngFuelFlow1 = -4;
            // A flow of -4 turns the engines back on, so a negative value is not simply subtracted
            // from the total.
            Assert.True(data.isEnginesOn());
        }

        [Fact]
        public void FSDatePrefersZuluTimeThenSimFieldsThen1970()
        {
            var data = new SimData(SimType.FSX);
            // With no zulu fields set, the date falls back to 1970-01-01.
            Assert.Equal(new DateTime(1970, 1, 1), data.FSDate);
            data.Sim.ZuluYear = 2024; data.Sim.ZuluMonthOfYear = 3; data.Sim.ZuluDayOfMonth = 5; data.Sim.ZuluTime = 3600;
            // ZuluTime is in seconds, so 3600 becomes 01:00 on the given day.
            Assert.Equal(new DateTime(2024, 3, 5, 1, 0, 0), data.FSDate);
            data.FSZuluTime = new DateTime(2023, 7, 1, 12, 0, 0);
            // An explicit FSZuluTime wins over the sim fields.
            Assert.Equal(data.FSZuluTime, data.FSDate);
        }

        [Fact]
        public void FuelQuantityAndCapacityFallBackOnTheTanks()
        {
            var data = new SimData(SimType.FS2020);
            data.Sim.FuelTankLeftMainCapacity = 50;
            data.Sim.FuelTankRightMainCapacity = 50;
            data.Plane.FuelTankLeftMainLevel = 0.5;
            data.Plane.FuelTankRightMainLevel = 1.0;
            // Without a total, the quantity is capacity times level per tank: 50 × 0.5 + 50 × 1.0
            // = 75.
            Assert.Equal(75, data.GetFuelQuantity());
            Assert.Equal(100, data.FuelCapacity());

            // Once the totals are set, they override the per-tank sums.
            data.Plane.FuelTotalQuantity = 80;
            data.FuelTotalCapacity = 120;
            Assert.Equal(80, data.GetFuelQuantity());
            Assert.Equal(120, data.FuelCapacity());
        }

        [Fact]
        public void TanksComeFromAircraftCfgWithCapacitiesThenLevels()
        {
            using var dir = new TempDir();
            var data = new SimData(SimType.P3D);
            // The lower-case [fuel] section is read, the unrecognised key is skipped, and LeftAux
            // under [other] is ignored.
            data.PlaneAirData = dir.Write("aircraft.cfg", "[fuel]\nLeftMain = -1, 0, 0, 50, 0\nRightMain = 1, 0, 0, 60, 0\nCenter = 0, 0, 0, 0, 0\nUnknown = 1\n[other]\nLeftAux = 1\n");
            data.Sim.FuelTankLeftMainCapacity = 50;
            data.Sim.FuelTankRightMainCapacity = 60;
            data.Plane.FuelTankLeftMainQuantity = 20;
            data.Plane.FuelTankLeftMainLevel = 0.4;

            // GetTanks builds the tank list and GetTanksLevel then fills the quantity and level of
            // each tank, in this order.
            data.GetTanks();
            data.GetTanksLevel();

            Assert.Equal(new[] { "LeftMain:50", "RightMain:60", "Center:0" }, data.Tanks.Select(t => $"{t.Name}:{t.Capacity}"));
            Assert.Equal(20, data.Tanks[0].Quantity);
            Assert.Equal(0.4, data.Tanks[0].Level);
        }

        [Fact]
        public void Tanks2020AndStationNamesComeFromFlightModelCfg()
        {
            using var dir = new TempDir();
            var data = new SimData(SimType.FS2020);
            // This aircraft.cfg has no fuel section; tanks and stations come from the
            // flight_model.cfg written next to it.
            data.PlaneAirData = dir.Write("aircraft.cfg", "[GENERAL]\n");
            dir.Write("flight_model.cfg", "[FUEL]\nLeftMain = 10, 0, 0, 40, 0\nCenter1 = 0, 0, 0, 0, 0\n" +
                "[WEIGHT_AND_BALANCE]\nstation_load.0 = \"170, 12, 0, 0, TT:MENU.PAYLOAD.PILOT, 1\"\nstation_load.1 = \"0, 1, 0, 0, Empty, 1\"\n" +
                "station_load.2 = \"100, 1, 2, 3, Front Baggage, 1\"\nstation_load.3 = \"5, 1\"\n");
            data.Sim.FuelTankLeftMainCapacity = 40;

            data.GetTanks2020();
            // Center1 produces no tank, leaving only LeftMain.
            Assert.Equal(new[] { "LeftMain:40" }, data.Tanks.Select(t => $"{t.Name}:{t.Capacity}"));

            data.PayloadNames = new string[20];
            data.GetStations2020();
            // Names are lower-cased and a TT:MENU.PAYLOAD. prefix is stripped; the "Empty" station
            // and the short "5, 1" entry give no name.
            Assert.Equal(new[] { "pilot", "front baggage" }, data.PayloadNames.Where(n => n != null));
        }

        [Fact]
        public void ToBcd16ReadsHexDigitsAsDecimal()
        {
            Assert.Equal(1200u, SimData.ToBcd16(0x1200));
            Assert.Equal(7700u, SimData.ToBcd16(0x7700));
            Assert.Equal(0u, SimData.ToBcd16(0));
            // A non-decimal nibble still counts by its value, so 0xA gives 10.
            Assert.Equal(10u, SimData.ToBcd16(0xA));
        }

        [Fact]
        public void CloneSharesListsAndResetsUnlistedFields()
        {
            var data = new SimData(SimType.FS2020);
            data.Sim.PlaneName = "C172";
            data.Payloads.Add(new Cpayload { Name = "pilot" });
            data.PlaneIcao = "C172";
            data.FSZuluTime = DateTime.UtcNow;

            var copy = data.Clone();

            Assert.Equal("C172", copy.Sim.PlaneName);
            // Clone copies the Sim fields but shares the Payloads list itself.
            Assert.Same(data.Payloads, copy.Payloads);
            // Fields Clone does not copy return to their defaults: a null ICAO and a zero
            // DateTime.
            Assert.Null(copy.PlaneIcao);
            Assert.Equal(1, copy.FSZuluTime.Year);
            Assert.Contains(copy.VarDefs, v => v.Def == DEFINITIONS.FS2020);
        }
    }
}
