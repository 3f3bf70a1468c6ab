/*
 * Keeps the latest simulator readings for one aircraft, together with the tables used to request
 * them. The constructor fills dtanks and builds VarDefs and Events. The group members Sim, Plane,
 * AutoPilot, NavCom, FS2020 and Lights are filled from outside. The configuration files named by
 * PlaneAirData feed GetTanks, GetTanks2020 and GetStations2020, which build the tank list and the
 * payload station names; GetTanksLevel then copies live quantities and levels from Plane into that
 * list. Fuel fields are found by reflection, so their names must be a dtanks prefix plus Capacity,
 * Quantity or Level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PrilaVex
{
  public class SimData
  {
    public StSim Sim;
    public StPlane Plane;
    public StAutoPilot AutoPilot;
    public StNavCom NavCom;
    public StFS2020 FS2020;
    public stLights Lights;

    public String[] PayloadNames;
    public double[] PayloadWeights;

    /// <summary>
    /// InitDef rebuilds this in the constructor. Whether it holds the FS2020-only entries depends
    /// on simType at that moment.
    /// </summary>
    public List<SimVarDef> VarDefs;
    public SimType simType;
    public String PlaneAirPath;
    public String PlaneAirData;
    public String PlaneIcao;
    public List<FuelTank> Tanks;
    public List<Cpayload> Payloads;
    /// <summary>
    /// Maps a tank key, as written in the fuel section of the aircraft configuration, to the
    /// field-name prefix shared by the Sim capacities and the Plane quantities and levels. Center
    /// and Center1 both map to FuelTankCenter. The default comparer matches keys case-sensitively.
    /// </summary>
    Dictionary<string, string> dtanks = new Dictionary<string, string>();
    /// <summary>
    /// Year 1 marks this as not yet set; FSDate falls back to the Sim zulu fields while it keeps
    /// this default.
    /// </summary>
    public DateTime FSZuluTime = new DateTime(1, 1, 1);
    public int SimulationRate;
    public String AircraftName2;
    public double FuelTotalCapacity;
    public String PlaneEditor;
    public short SimulatorVersion;
    public bool isFullLoaded;
    /// <summary>
    /// Keyed by the boxed enum value, so a lookup needs the same enum type and value that
    /// InitEvents added.
    /// </summary>
    public Dictionary<Enum, String> Events;

    /// <summary>
    /// Builds a fresh instance through the constructor, so VarDefs, Events and dtanks are rebuilt
    /// for the same simType, then copies the listed members. Tanks, Payloads, PayloadNames and
    /// PayloadWeights are lists or arrays, so the clone shares them with the source and edits to
    /// their contents show in both. Members not listed, such as PlaneIcao, FSZuluTime,
    /// SimulationRate and FuelTotalCapacity, keep their constructor defaults.
    /// </summary>
    public SimData Clone()
    {
      return new SimData(simType)
      {
        Sim = Sim,
        Plane = Plane,
        AutoPilot = AutoPilot,
        NavCom = NavCom,
        FS2020 = FS2020,
        Lights = Lights,
        PayloadNames = PayloadNames,
        PayloadWeights = PayloadWeights,
        PlaneAirPath = PlaneAirPath,
        PlaneAirData = PlaneAirData,
        Tanks = Tanks,
        Payloads = Payloads,
      };
    }
    /// <summary>
    /// Takes the first usable source: FSZuluTime once it is set away from year 1, else the Sim date
    /// fields when ZuluYear is nonzero, else the fixed epoch value. In the second case the result
    /// is midnight of the zulu day plus ZuluTime seconds, so ZuluTime 3600 gives 01:00 on that day.
    /// A month or day in Sim that is out of range makes the DateTime constructor throw, because
    /// nothing here checks them first.
    /// </summary>
    public DateTime FSDate
    {
      get
      {
        DateTime res = new DateTime(1970, 1, 1);
        if (FSZuluTime.Year != 1) res = FSZuluTime;
        else if (Sim.ZuluYear != 0)
          res = new DateTime(Sim.ZuluYear, Sim.ZuluMonthOfYear, Sim.ZuluDayOfMonth, 0, 0, 0).AddSeconds(Sim.ZuluTime);
        return res;
      }
    }

    /// <summary>
    /// Sums Value over every payload entry whatever its Class; an empty Payloads list gives 0.
    /// </summary>
    public double GetCargo()
    {
      double res = 0;
      foreach (Cpayload payload in Payloads)
      {
        res += payload.Value;
      }
      return res;
    }

    /// <summary>
    /// Counts only entries whose Class is exactly the lowercase string pax, at 185 per passenger,
    /// so a station with Value 370 gives 2. Rounding up happens per station before the sum, so
    /// fractions are not pooled across stations.
    /// </summary>
    public int GetPassengers()
    {
      int res = 0;
      foreach (Cpayload payload in Payloads.Where(x => x.Class == "pax"))
      {
        res += (int)Math.Ceiling(payload.Value / 185);
      }
      return res;
    }

    public bool isEnginesOn()
    {
      var res = true;
      // The four fuel flows are added before the absolute value is taken, and the engines count as
      // on once that sum reaches 2. Flows of 1.5, 0, 0, 0 give false, while 3, 0, 0, 0 give true.
      if (Math.Abs(Plane.RecipEngFuelFlow1 + Plane.RecipEngFuelFlow2 + Plane.RecipEngFuelFlow3 + Plane.RecipEngFuelFlow4) < 2) res = false;
      return res;
    }

    /// <summary>
    /// dtanks is filled first. simType is assigned before InitDef runs because InitDef reads it to
    /// decide on the FS2020 entries. Payloads starts empty so the payload sums work at once, while
    /// Tanks, PayloadNames and PayloadWeights stay null until something assigns them.
    /// </summary>
    public SimData(SimType simtype)
    {
      dtanks.Add("Center", "FuelTankCenter");
      dtanks.Add("Center1", "FuelTankCenter");
      dtanks.Add("Center2", "FuelTankCenter2");
      dtanks.Add("Center3", "FuelTankCenter3");
      dtanks.Add("External1", "FuelTankExternal1");
      dtanks.Add("External2", "FuelTankExternal2");
      dtanks.Add("LeftAux", "FuelTankLeftAux");
      dtanks.Add("LeftMain", "FuelTankLeftMain");
      dtanks.Add("LeftTip", "FuelTankLeftTip");
      dtanks.Add("RightAux", "FuelTankRightAux");
      dtanks.Add("RightMain", "FuelTankRightMain");
      dtanks.Add("RightTip", "FuelTankRightTip");

      Sim = new StSim();
      Plane = new StPlane();
      AutoPilot = new StAutoPilot();
      NavCom = new StNavCom();
      FS2020 = new StFS2020();
      Lights = new stLights();
      simType = simtype;
      Payloads = new List<Cpayload>();

      InitDef();
      InitEvents();
    }

    /// <summary>
    /// Replaces Tanks with a new list built from the fuel section of the file at PlaneAirData,
    /// keeping only keys known to dtanks. The section name is compared case-insensitively but the
    /// key is not. When the file is missing the list stays empty. Any exception ends the scan
    /// silently and leaves the tanks added up to that point.
    /// </summary>
    public void GetTanks()
    {
      Tanks = new List<FuelTank>();
      try
      {
        if (File.Exists(this.PlaneAirData))
        {
          foreach (AircraftCfgData item in AircraftCfg.FromFile(this.PlaneAirData).Where(x => x.Section.ToLower() == "fuel"))
          {
            if (dtanks.ContainsKey(item.Key))
            {
              FuelTank tank = new FuelTank();
              tank.Name = item.Key;
              // The capacity field is found by name, so key LeftMain looks up
              // FuelTankLeftMainCapacity on Sim. The (int) cast unboxes, so a field of another
              // type throws and the catch ends the whole scan. A tank with no matching field is
              // still added, with Capacity 0.
              FieldInfo fInfo = Sim.GetType().GetFields().Where(x => x.Name == dtanks[item.Key] + "Capacity").FirstOrDefault();
              if (fInfo != null)
              {
                tank.Capacity = (int)fInfo.GetValue(Sim);
              }
              Tanks.Add(tank);
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Same scan as GetTanks, but it reads flight_model.cfg from the same folder. That path comes
    /// from lowercasing the whole PlaneAirData path and replacing aircraft.cfg. Only PlaneAirData
    /// is checked for existence, so reading the derived path happens inside the try with no check
    /// of its own.
    /// </summary>
    public void GetTanks2020()
    {
      Tanks = new List<FuelTank>();
      try
      {
        if (File.Exists(this.PlaneAirData))
        {
          foreach (AircraftCfgData item in AircraftCfg.FromFile(this.PlaneAirData.ToLower().Replace("aircraft.cfg", "flight_model.cfg")).Where(x => x.Section.ToLower() == "fuel"))
          {
            // Entries whose value text starts with the character 0 are dropped, such as 0.0 or 0,
            // 1; values like 100 or 50.5 keep the tank. Only the first character is tested, so 05
            // is dropped too.
            if (dtanks.ContainsKey(item.Key) && !item.Value.StartsWith("0"))
            {
              FuelTank tank = new FuelTank();
              tank.Name = item.Key;
              FieldInfo fInfo = Sim.GetType().GetFields().Where(x => x.Name == dtanks[item.Key] + "Capacity").FirstOrDefault();
              if (fInfo != null)
              {
                tank.Capacity = (int)fInfo.GetValue(Sim);
              }
              Tanks.Add(tank);
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Fills PayloadNames from the station_load entries in the WEIGHT_AND_BALANCE section of
    /// flight_model.cfg, at most 20 names in file order. PayloadNames must be allocated beforehand
    /// with room for 20, otherwise the first write throws and the catch ends the scan. It also
    /// resets Tanks to an empty list, so when both are used it has to run before GetTanks2020, not
    /// after.
    /// </summary>
    public void GetStations2020()
    {
      Tanks = new List<FuelTank>();
      try
      {
        if (File.Exists(this.PlaneAirData))
        {
          List<AircraftCfgData> l = AircraftCfg.FromFile(this.PlaneAirData.ToLower().Replace("aircraft.cfg", "flight_model.cfg"));
          int payindex = 0;
          foreach (AircraftCfgData item in l.Where(x => x.Section.ToUpper() == "WEIGHT_AND_BALANCE"))
          {
            // payindex grows only when a name is stored, so the loop stops once indices 0 to 19
            // are filled.
            if (payindex > 19) break;
            // As in GetTanks2020, stations whose value starts with 0 are skipped. A station with
            // fewer than five comma-separated fields stores nothing and leaves no gap in the
            // array.
            if (item.Key.StartsWith("station_load") && !item.Value.StartsWith("0"))
            {
              var words = item.Value.Split(',');
              if (words.Length > 4)
              {
                // The fifth field holds the name, so the value 120, 1.0, 2.0, 0,
                // TT:MENU.PAYLOAD.PILOT stores pilot. Lowercasing comes after the prefix is
                // removed, so a prefix written in another letter case stays in the name.
                PayloadNames[payindex++] = words[4].Trim().Replace("TT:MENU.PAYLOAD.", "").ToLower();
              }
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Uses Plane.FuelTotalQuantity whenever it is nonzero; only exactly 0 triggers the per-tank
    /// sum of level times capacity. Levels are fractions, so a left main tank at level 0.5 with
    /// capacity 40 adds 20. An empty aircraft also takes the sum path, which then yields 0.
    /// </summary>
    public double GetFuelQuantity()
    {
      double res = 0;
      if (Plane.FuelTotalQuantity != 0)
        res = Plane.FuelTotalQuantity;
      else
      {
        res += Plane.FuelTankCenterLevel * Sim.FuelTankCenterCapacity;
        res += Plane.FuelTankCenter2Level * Sim.FuelTankCenter2Capacity;
        res += Plane.FuelTankCenter3Level * Sim.FuelTankCenter3Capacity;
        res += Plane.FuelTankLeftMainLevel * Sim.FuelTankLeftMainCapacity;
        res += Plane.FuelTankLeftAuxLevel * Sim.FuelTankLeftAuxCapacity;
        res += Plane.FuelTankLeftTipLevel * Sim.FuelTankLeftTipCapacity;
        res += Plane.FuelTankRightMainLevel * Sim.FuelTankRightMainCapacity;
        res += Plane.FuelTankRightAuxLevel * Sim.FuelTankRightAuxCapacity;
        res += Plane.FuelTankRightTipLevel * Sim.FuelTankRightTipCapacity;
        res += Plane.FuelTankExternal1Level * Sim.FuelTankExternal1Capacity;
        res += Plane.FuelTankExternal2Level * Sim.FuelTankExternal2Capacity;
      }
      return res;
    }

    /// <summary>
    /// FuelTotalCapacity is a member of this object, not of Sim, and nothing in this class sets it.
    /// While it stays 0, the eleven tank capacity fields of Sim are added instead.
    /// </summary>
    public double FuelCapacity()
    {
      if (FuelTotalCapacity != 0) return FuelTotalCapacity;
      else return Sim.FuelTankCenterCapacity + Sim.FuelTankCenter2Capacity + Sim.FuelTankCenter3Capacity + Sim.FuelTankLeftMainCapacity +
        Sim.FuelTankLeftAuxCapacity + Sim.FuelTankLeftTipCapacity + Sim.FuelTankRightMainCapacity + Sim.FuelTankRightAuxCapacity +
        Sim.FuelTankRightTipCapacity + Sim.FuelTankExternal1Capacity + Sim.FuelTankExternal2Capacity;
    }

    /// <summary>
    /// Refreshes Quantity and Level for each entry of Tanks from the matching Plane fields; tank
    /// RightAux reads FuelTankRightAuxQuantity and FuelTankRightAuxLevel. One of the GetTanks
    /// methods must build Tanks first, because a null list throws at once and the catch returns
    /// with nothing changed. Tank names come from dtanks keys, so the dictionary lookups find them.
    /// </summary>
    public void GetTanksLevel()
    {
      try
      {
        foreach (FuelTank ft in Tanks)
        {
          // A tank whose Quantity field is absent still has its Level read below, since the two
          // lookups are independent.
          FieldInfo fInfo = Plane.GetType().GetFields().Where(x => x.Name == dtanks[ft.Name] + "Quantity").FirstOrDefault();
          if (fInfo != null)
          {
            // Quantity fields are unboxed as int and Level fields as double. A field of another
            // type throws and stops the remaining updates.
            // GetValueDirect reads the packed field in place: GetValue faults on an 8-byte field
            // that Pack = 1 leaves unaligned on ARM64 machines.
            ft.Quantity = (int)fInfo.GetValueDirect(__makeref(Plane));
          }
          fInfo = Plane.GetType().GetFields().Where(x => x.Name == dtanks[ft.Name] + "Level").FirstOrDefault();
          if (fInfo != null)
          {
            ft.Level = (double)fInfo.GetValueDirect(__makeref(Plane));
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Rebuilds VarDefs from scratch. Each entry pairs a numeric id and a DEFINITIONS group with a
    /// simulation variable name, its unit and the data type it is read as. String variables get a
    /// null unit. Ids are not sequential and several are shared, such as 30 for all eleven tank
    /// capacities, so an entry is set apart by its place in the list rather than by its id alone.
    /// </summary>
    public void InitDef()
    {
      #region Input
      VarDefs = new List<SimVarDef>();
      //https://docs.microsoft.com/en-us/microsoft-flight-simulator/sdk-simconnect-datadefinitions

      #region Sim
      VarDefs.Add(new SimVarDef(1, DEFINITIONS.Sim, "ZULU TIME", "Seconds", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(2, DEFINITIONS.Sim, "ZULU DAY OF MONTH", "Number", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(3, DEFINITIONS.Sim, "ZULU MONTH OF YEAR", "Number", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(4, DEFINITIONS.Sim, "ZULU YEAR", "Number", SC_DATATYPE.INT32));

      VarDefs.Add(new SimVarDef(5, DEFINITIONS.Sim, "LOCAL TIME", "Seconds", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(6, DEFINITIONS.Sim, "TIME ZONE OFFSET", "Seconds", SC_DATATYPE.FLOAT64));

      VarDefs.Add(new SimVarDef(7, DEFINITIONS.Sim, "SIMULATION RATE", "number", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(8, DEFINITIONS.Sim, "TITLE", null, SC_DATATYPE.STRING256));
      VarDefs.Add(new SimVarDef(9, DEFINITIONS.Sim, "MAX G FORCE", "Gforce", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(10, DEFINITIONS.Sim, "MIN G FORCE", "Gforce", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(11, DEFINITIONS.Sim, "SURFACE TYPE", "Enum", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(12, DEFINITIONS.Sim, "SIM ON GROUND", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(14, DEFINITIONS.Sim, "PAYLOAD STATION COUNT", "Number", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(15, DEFINITIONS.Sim, "EMPTY WEIGHT", "Pounds", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(16, DEFINITIONS.Sim, "TOTAL WEIGHT", "Pounds", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(17, DEFINITIONS.Sim, "FUEL TOTAL QUANTITY WEIGHT", "Pounds", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(18, DEFINITIONS.Sim, "NUM FUEL SELECTORS", "Number", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(19, DEFINITIONS.Sim, "NUMBER OF ENGINES", "Number", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(20, DEFINITIONS.Sim, "FUEL TOTAL CAPACITY", "Gallons", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(21, DEFINITIONS.Sim, "UNLIMITED FUEL", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(22, DEFINITIONS.Sim, "FUEL WEIGHT PER GALLON", "Pounds", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(23, DEFINITIONS.Sim, "ATC MODEL", null, SC_DATATYPE.STRING256));
      VarDefs.Add(new SimVarDef(24, DEFINITIONS.Sim, "ATC TYPE", null, SC_DATATYPE.STRING256));
      VarDefs.Add(new SimVarDef(24, DEFINITIONS.Sim, "ATC ID", null, SC_DATATYPE.STRING256));
      VarDefs.Add(new SimVarDef(25, DEFINITIONS.Sim, "DESIGN SPEED VC", "knots", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(26, DEFINITIONS.Sim, "DESIGN SPEED VS0", "knots", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(27, DEFINITIONS.Sim, "DESIGN SPEED VS1", "knots", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(28, DEFINITIONS.Sim, "ENGINE TYPE", null, SC_DATATYPE.INT32));
      // ESTIMATED FUEL FLOW is read here as INT32 in the Sim group and again below as FLOAT64 in
      // the Plane group, so each group gets its own copy in its own type.
      VarDefs.Add(new SimVarDef(29, DEFINITIONS.Sim, "ESTIMATED FUEL FLOW", "pounds per hour", SC_DATATYPE.INT32));
      // Capacities arrive as whole gallons in INT32; GetTanks and GetTanks2020 unbox the matching
      // Sim fields with an (int) cast.
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK CENTER CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK CENTER2 CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK CENTER3 CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK LEFT MAIN CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK LEFT AUX CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK LEFT TIP CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK RIGHT MAIN CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK RIGHT AUX CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK RIGHT TIP CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK EXTERNAL1 CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(30, DEFINITIONS.Sim, "FUEL TANK EXTERNAL2 CAPACITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(41, DEFINITIONS.Sim, "MAX GROSS WEIGHT", "pounds", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(42, DEFINITIONS.Sim, "FLAP SPEED EXCEEDED", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(43, DEFINITIONS.Sim, "GEAR SPEED EXCEEDED", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(44, DEFINITIONS.Sim, "CRASH FLAG", "enum", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(45, DEFINITIONS.Sim, "IS SLEW ACTIVE", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(46, DEFINITIONS.Sim, "IS GEAR RETRACTABLE", "bool", SC_DATATYPE.INT32));
      #endregion

      #region Plane
      VarDefs.Add(new SimVarDef(115, DEFINITIONS.Plane, "LIGHT STATES", "Mask", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(116, DEFINITIONS.Plane, "PLANE LATITUDE", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(117, DEFINITIONS.Plane, "PLANE LONGITUDE", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(118, DEFINITIONS.Plane, "PLANE ALTITUDE", "Feet", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(119, DEFINITIONS.Plane, "PLANE ALT ABOVE GROUND", "Feet", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(120, DEFINITIONS.Plane, "PLANE PITCH DEGREES", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(121, DEFINITIONS.Plane, "PLANE BANK DEGREES", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(122, DEFINITIONS.Plane, "PLANE HEADING DEGREES MAGNETIC", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(123, DEFINITIONS.Plane, "PLANE HEADING DEGREES TRUE", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(124, DEFINITIONS.Plane, "AMBIENT DENSITY", "Slugs per cubic feet", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(125, DEFINITIONS.Plane, "AMBIENT TEMPERATURE", "Celsius", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(126, DEFINITIONS.Plane, "AMBIENT PRESSURE", "inHg", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(127, DEFINITIONS.Plane, "AMBIENT WIND VELOCITY", "Knots", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(128, DEFINITIONS.Plane, "AMBIENT WIND DIRECTION", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(129, DEFINITIONS.Plane, "AMBIENT PRECIP STATE", "Mask", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(130, DEFINITIONS.Plane, "KOHLSMAN SETTING MB:0", "Millibars", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(131, DEFINITIONS.Plane, "SEA LEVEL PRESSURE", "Millibars", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(132, DEFINITIONS.Plane, "TOTAL AIR TEMPERATURE", "Celsius", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(133, DEFINITIONS.Plane, "AMBIENT IN CLOUD", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(134, DEFINITIONS.Plane, "AMBIENT VISIBILITY", "Meters", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(135, DEFINITIONS.Plane, "STALL WARNING", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(136, DEFINITIONS.Plane, "OVERSPEED WARNING", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(137, DEFINITIONS.Plane, "ATTITUDE INDICATOR PITCH DEGREES", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(138, DEFINITIONS.Plane, "ATTITUDE INDICATOR BANK DEGREES", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(139, DEFINITIONS.Plane, "INCIDENCE ALPHA", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(140, DEFINITIONS.Plane, "GROUND VELOCITY", "Knots", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(141, DEFINITIONS.Plane, "VELOCITY WORLD X", "Feet per second", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(142, DEFINITIONS.Plane, "VELOCITY WORLD Y", "Feet per second", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(143, DEFINITIONS.Plane, "VELOCITY WORLD Z", "Feet per second", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(145, DEFINITIONS.Plane, "ESTIMATED FUEL FLOW", "Pounds per hour", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(147, DEFINITIONS.Plane, "FUEL TOTAL QUANTITY", "Gallons", SC_DATATYPE.FLOAT64));
      // These five light variables are registered again under the Lights group below, so both
      // Plane and Lights receive their own copies.
      VarDefs.Add(new SimVarDef(150, DEFINITIONS.Plane, "LIGHT BEACON", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(151, DEFINITIONS.Plane, "LIGHT TAXI", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(152, DEFINITIONS.Plane, "LIGHT NAV", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(153, DEFINITIONS.Plane, "LIGHT STROBE", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(154, DEFINITIONS.Plane, "LIGHT LANDING", "bool", SC_DATATYPE.INT32));
      // Tank quantities are read as INT32 and the levels further down as FLOAT64 fractions, in
      // line with the int and double casts in GetTanksLevel.
      VarDefs.Add(new SimVarDef(155, DEFINITIONS.Plane, "FUEL TANK CENTER QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(156, DEFINITIONS.Plane, "FUEL TANK CENTER2 QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(157, DEFINITIONS.Plane, "FUEL TANK CENTER3 QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(158, DEFINITIONS.Plane, "FUEL TANK LEFT MAIN QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(159, DEFINITIONS.Plane, "FUEL TANK LEFT AUX QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(160, DEFINITIONS.Plane, "FUEL TANK LEFT TIP QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(161, DEFINITIONS.Plane, "FUEL TANK RIGHT MAIN QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(162, DEFINITIONS.Plane, "FUEL TANK RIGHT AUX QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(163, DEFINITIONS.Plane, "FUEL TANK RIGHT TIP QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(164, DEFINITIONS.Plane, "FUEL TANK EXTERNAL1 QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(165, DEFINITIONS.Plane, "FUEL TANK EXTERNAL2 QUANTITY", "gallons", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(170, DEFINITIONS.Plane, "FUEL TANK CENTER LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(171, DEFINITIONS.Plane, "FUEL TANK CENTER2 LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(172, DEFINITIONS.Plane, "FUEL TANK CENTER3 LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(173, DEFINITIONS.Plane, "FUEL TANK LEFT MAIN LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(174, DEFINITIONS.Plane, "FUEL TANK LEFT AUX LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(175, DEFINITIONS.Plane, "FUEL TANK LEFT TIP LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(176, DEFINITIONS.Plane, "FUEL TANK RIGHT MAIN LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(177, DEFINITIONS.Plane, "FUEL TANK RIGHT AUX LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(178, DEFINITIONS.Plane, "FUEL TANK RIGHT TIP LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(179, DEFINITIONS.Plane, "FUEL TANK EXTERNAL1 LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(180, DEFINITIONS.Plane, "FUEL TANK EXTERNAL2 LEVEL", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(181, DEFINITIONS.Plane, "RECIP ENG FUEL FLOW:1", "pounds per hour", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(182, DEFINITIONS.Plane, "RECIP ENG FUEL FLOW:2", "pounds per hour", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(183, DEFINITIONS.Plane, "RECIP ENG FUEL FLOW:3", "pounds per hour", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(184, DEFINITIONS.Plane, "RECIP ENG FUEL FLOW:4", "pounds per hour", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(185, DEFINITIONS.Plane, "BRAKE PARKING POSITION", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(186, DEFINITIONS.Plane, "AIRSPEED TRUE", "Knots", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(187, DEFINITIONS.Plane, "VELOCITY BODY Y", "feet per second", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(188, DEFINITIONS.Plane, "AIRSPEED INDICATED", "Knots", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(189, DEFINITIONS.Plane, "FLAPS HANDLE PERCENT", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(190, DEFINITIONS.Plane, "GEAR TOTAL PCT EXTENDED", "percent over 100", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(191, DEFINITIONS.Plane, "VERTICAL SPEED", "feet per second", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(192, DEFINITIONS.Plane, "BRAKE PARKING INDICATOR", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(193, DEFINITIONS.Plane, "G FORCE", "GForce", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(194, DEFINITIONS.Plane, "GENERAL ENG RPM:1", "rpm", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(195, DEFINITIONS.Plane, "GENERAL ENG RPM:2", "rpm", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(196, DEFINITIONS.Plane, "GENERAL ENG RPM:3", "rpm", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(197, DEFINITIONS.Plane, "GENERAL ENG RPM:4", "rpm", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(198, DEFINITIONS.Plane, "TRAILING EDGE FLAPS LEFT PERCENT", "percent over 100", SC_DATATYPE.FLOAT64));
      #endregion

      #region AutoPilot
      VarDefs.Add(new SimVarDef(251, DEFINITIONS.AutoPilot, "AUTOPILOT AVAILABLE", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(252, DEFINITIONS.AutoPilot, "AUTOPILOT MASTER", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(253, DEFINITIONS.AutoPilot, "AUTOPILOT NAV SELECTED", "Number", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(254, DEFINITIONS.AutoPilot, "AUTOPILOT WING LEVELER", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(255, DEFINITIONS.AutoPilot, "AUTOPILOT NAV1 LOCK", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(256, DEFINITIONS.AutoPilot, "AUTOPILOT HEADING LOCK", "Bool", SC_DATATYPE.INT32));
      // The heading direction is read as INT32 here. Under FS2020 it is also registered as FLOAT64
      // in its own AutoPilotHDG group below, which keeps the fractional part.
      VarDefs.Add(new SimVarDef(257, DEFINITIONS.AutoPilot, "AUTOPILOT HEADING LOCK DIR", "Degrees", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(258, DEFINITIONS.AutoPilot, "AUTOPILOT ALTITUDE LOCK", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(259, DEFINITIONS.AutoPilot, "AUTOPILOT ALTITUDE LOCK VAR", "Feet", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(260, DEFINITIONS.AutoPilot, "AUTOPILOT ATTITUDE HOLD", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(261, DEFINITIONS.AutoPilot, "AUTOPILOT GLIDESLOPE HOLD", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(262, DEFINITIONS.AutoPilot, "AUTOPILOT PITCH HOLD REF", "Degrees", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(263, DEFINITIONS.AutoPilot, "AUTOPILOT APPROACH HOLD", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(264, DEFINITIONS.AutoPilot, "AUTOPILOT BACKCOURSE HOLD", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(265, DEFINITIONS.AutoPilot, "AUTOPILOT VERTICAL HOLD VAR", "Feet/minute", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(266, DEFINITIONS.AutoPilot, "AUTOPILOT PITCH HOLD", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(267, DEFINITIONS.AutoPilot, "AUTOPILOT FLIGHT DIRECTOR ACTIVE", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(268, DEFINITIONS.AutoPilot, "AUTOPILOT FLIGHT DIRECTOR PITCH", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(269, DEFINITIONS.AutoPilot, "AUTOPILOT FLIGHT DIRECTOR BANK", "Degrees", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(270, DEFINITIONS.AutoPilot, "AUTOPILOT AIRSPEED HOLD", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(271, DEFINITIONS.AutoPilot, "AUTOPILOT AIRSPEED HOLD VAR", "Knots", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(272, DEFINITIONS.AutoPilot, "AUTOPILOT MACH HOLD", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(273, DEFINITIONS.AutoPilot, "AUTOPILOT MACH HOLD VAR", "Number", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(274, DEFINITIONS.AutoPilot, "AUTOPILOT YAW DAMPER", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(275, DEFINITIONS.AutoPilot, "AUTOPILOT RPM HOLD VAR", "Number", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(276, DEFINITIONS.AutoPilot, "AUTOPILOT THROTTLE ARM", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(277, DEFINITIONS.AutoPilot, "AUTOPILOT TAKEOFF POWER ACTIVE", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(278, DEFINITIONS.AutoPilot, "AUTOTHROTTLE ACTIVE", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(279, DEFINITIONS.AutoPilot, "AUTOPILOT VERTICAL HOLD", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(280, DEFINITIONS.AutoPilot, "AUTOPILOT RPM HOLD", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(281, DEFINITIONS.AutoPilot, "AUTOPILOT MAX BANK", "Degrees", SC_DATATYPE.FLOAT64));
      #endregion

      #region NavCom
      VarDefs.Add(new SimVarDef(383, DEFINITIONS.NavCom, "NAV AVAILABLE:1", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(384, DEFINITIONS.NavCom, "NAV ACTIVE FREQUENCY:1", "MHz", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(385, DEFINITIONS.NavCom, "NAV STANDBY FREQUENCY:1", "MHz", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(386, DEFINITIONS.NavCom, "COM ACTIVE FREQUENCY:1", "MHz", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(387, DEFINITIONS.NavCom, "COM STANDBY FREQUENCY:1", "MHz", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(388, DEFINITIONS.NavCom, "ADF ACTIVE FREQUENCY:1", "Hz", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(389, DEFINITIONS.NavCom, "ADF STANDBY FREQUENCY:1", "Hz", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(390, DEFINITIONS.NavCom, "NAV AVAILABLE:2", "Bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(391, DEFINITIONS.NavCom, "NAV ACTIVE FREQUENCY:2", "MHz", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(392, DEFINITIONS.NavCom, "NAV STANDBY FREQUENCY:2", "MHz", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(393, DEFINITIONS.NavCom, "COM ACTIVE FREQUENCY:2", "MHz", SC_DATATYPE.FLOAT64));
      VarDefs.Add(new SimVarDef(394, DEFINITIONS.NavCom, "COM STANDBY FREQUENCY:2", "MHz", SC_DATATYPE.FLOAT64));
      // In BCO16 each hex digit of the code holds one decimal digit; ToBcd16 turns such a value
      // into its plain decimal reading.
      VarDefs.Add(new SimVarDef(395, DEFINITIONS.NavCom, "TRANSPONDER CODE:1", "BCO16", SC_DATATYPE.INT32));
      #endregion

      #region FS2020
      // The touchdown variables and the FLOAT64 heading are registered only for FS2020; other
      // simulator types leave the FS2020 and AutoPilotHDG groups without definitions.
      if (simType == SimType.FS2020)
      {
        VarDefs.Add(new SimVarDef(5100, DEFINITIONS.FS2020, "PLANE TOUCHDOWN LATITUDE", "Degrees", SC_DATATYPE.FLOAT64));
        VarDefs.Add(new SimVarDef(5101, DEFINITIONS.FS2020, "PLANE TOUCHDOWN LONGITUDE", "Degrees", SC_DATATYPE.FLOAT64));
        VarDefs.Add(new SimVarDef(5102, DEFINITIONS.FS2020, "PLANE TOUCHDOWN PITCH DEGREES", "Degrees", SC_DATATYPE.FLOAT64));
        VarDefs.Add(new SimVarDef(5103, DEFINITIONS.FS2020, "PLANE TOUCHDOWN BANK DEGREES", "Degrees", SC_DATATYPE.FLOAT64));
        VarDefs.Add(new SimVarDef(5104, DEFINITIONS.FS2020, "PLANE TOUCHDOWN HEADING DEGREES MAGNETIC", "Degrees", SC_DATATYPE.FLOAT64));
        VarDefs.Add(new SimVarDef(5105, DEFINITIONS.FS2020, "PLANE TOUCHDOWN HEADING DEGREES TRUE", "Degrees", SC_DATATYPE.FLOAT64));
        VarDefs.Add(new SimVarDef(5106, DEFINITIONS.FS2020, "PLANE TOUCHDOWN NORMAL VELOCITY", "Knots", SC_DATATYPE.FLOAT64));
        // Id 10000 sits in a group of its own, so this heading can be requested apart from the
        // main AutoPilot group.
        VarDefs.Add(new SimVarDef(10000, DEFINITIONS.AutoPilotHDG, "AUTOPILOT HEADING LOCK DIR", "Degrees", SC_DATATYPE.FLOAT64));
      }
      #endregion

      #region Lights
      // Lumiere
      VarDefs.Add(new SimVarDef(400, DEFINITIONS.Lights, "LIGHT BEACON", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(401, DEFINITIONS.Lights, "LIGHT TAXI", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(402, DEFINITIONS.Lights, "LIGHT NAV", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(403, DEFINITIONS.Lights, "LIGHT STROBE", "bool", SC_DATATYPE.INT32));
      VarDefs.Add(new SimVarDef(404, DEFINITIONS.Lights, "LIGHT LANDING", "bool", SC_DATATYPE.INT32));

      #endregion

      #endregion

      #region Output

      #endregion
    }

    /// <summary>
    /// Maps each TEvents value to a simulator event name, in every entry the enum name with any
    /// KEY_ prefix removed. Dictionary.Add throws on a repeated key, so adding the same enum value
    /// twice would make the constructor fail.
    /// </summary>
    public void InitEvents()
    {
      Events = new Dictionary<Enum, String>();
      Events.Add(TEvents.KEY_TOGGLE_ELECTRICAL_FAILURE, "TOGGLE_ELECTRICAL_FAILURE");
      Events.Add(TEvents.KEY_TOGGLE_ENGINE1_FAILURE, "TOGGLE_ENGINE1_FAILURE");
      Events.Add(TEvents.KEY_TOGGLE_ENGINE2_FAILURE, "TOGGLE_ENGINE2_FAILURE");
      Events.Add(TEvents.KEY_TOGGLE_ENGINE3_FAILURE, "TOGGLE_ENGINE3_FAILURE");
      Events.Add(TEvents.KEY_TOGGLE_ENGINE4_FAILURE, "TOGGLE_ENGINE4_FAILURE");
      Events.Add(TEvents.KEY_TOGGLE_HYDRAULIC_FAILURE, "TOGGLE_HYDRAULIC_FAILURE");
      Events.Add(TEvents.KEY_TOGGLE_PITOT_BLOCKAGE, "TOGGLE_PITOT_BLOCKAGE");
      Events.Add(TEvents.KEY_TOGGLE_STATIC_PORT_BLOCKAGE, "TOGGLE_STATIC_PORT_BLOCKAGE");
      Events.Add(TEvents.KEY_TOGGLE_VACUUM_FAILURE, "TOGGLE_VACUUM_FAILURE");
      Events.Add(TEvents.KEY_TOGGLE_TOTAL_BRAKE_FAILURE, "TOGGLE_TOTAL_BRAKE_FAILURE");

      Events.Add(TEvents.KEY_FUEL_SELECTOR_1_OFF, "FUEL_SELECTOR_1_OFF");
      Events.Add(TEvents.KEY_FUEL_SELECTOR_2_OFF, "FUEL_SELECTOR_2_OFF");
      Events.Add(TEvents.KEY_FUEL_SELECTOR_3_OFF, "FUEL_SELECTOR_3_OFF");
      Events.Add(TEvents.KEY_FUEL_SELECTOR_4_OFF, "FUEL_SELECTOR_4_OFF");

      Events.Add(TEvents.KEY_MIXTURE1_SET, "MIXTURE1_SET");
      Events.Add(TEvents.KEY_MIXTURE2_SET, "MIXTURE2_SET");
      Events.Add(TEvents.KEY_MIXTURE3_SET, "MIXTURE3_SET");
      Events.Add(TEvents.KEY_MIXTURE4_SET, "MIXTURE4_SET");

      Events.Add(TEvents.KEY_THROTTLE1_SET, "THROTTLE1_SET");
      Events.Add(TEvents.KEY_THROTTLE2_SET, "THROTTLE2_SET");
      Events.Add(TEvents.KEY_THROTTLE3_SET, "THROTTLE3_SET");
      Events.Add(TEvents.KEY_THROTTLE4_SET, "THROTTLE4_SET");

      Events.Add(TEvents.KEY_LANDING_LIGHTS_OFF, "LANDING_LIGHTS_OFF");
      Events.Add(TEvents.KEY_LANDING_LIGHTS_ON, "LANDING_LIGHTS_ON");
      Events.Add(TEvents.KEY_LANDING_LIGHTS_SET, "LANDING_LIGHTS_SET");
      Events.Add(TEvents.KEY_LANDING_LIGHTS_TOGGLE, "LANDING_LIGHTS_TOGGLE");

      Events.Add(TEvents.ZULU_YEAR_SET, "ZULU_YEAR_SET");
      Events.Add(TEvents.ZULU_DAY_SET, "ZULU_DAY_SET");
      Events.Add(TEvents.ZULU_HOURS_SET, "ZULU_HOURS_SET");
      Events.Add(TEvents.ZULU_MINUTES_SET, "ZULU_MINUTES_SET");

      Events.Add(TEvents.SLEW_SET, "SLEW_SET");
    }

    /// <summary>
    /// Reads the hex digits of n as decimal digits, one nibble per recursion level: the low nibble
    /// becomes the units digit and the rest is converted the same way and moved up one decimal
    /// place. For 0x1200 (4608) the levels give 1, 12, 120 and then 1200. n = 0 returns 0 without
    /// recursing, and every chain ends on that case. A nibble above 9 carries into the next digit,
    /// so 0x1A gives 20.
    /// </summary>
    public static uint ToBcd16(uint n)
    {
      uint res = 0;
      uint reste = n % 16;
      Int64 resultat = n / 16;
      if (resultat != 0 || reste != 0) res += ToBcd16((uint)resultat) * 10 + reste;
      return res;
    }

    #region Tanks
    /// <summary>
    /// One entry of Tanks. Name is the configuration key used for dtanks lookups, Capacity comes
    /// from Sim when a field matches, and GetTanksLevel fills Quantity and Level later.
    /// </summary>
    public class FuelTank
    {
      public String Name { get; set; }
      public double Capacity { get; set; }
      public double Quantity { get; set; }
      public double Level { get; set; }
    }
    #endregion
  }
}
