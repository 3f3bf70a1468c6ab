/*
 * Defines a mission that keeps its payload, a MissionData of events, waypoints and files, as a
 * JSON string in the inherited Mdata. It also defines the plain data types that the payload and
 * flight reports are built from. The data property converts between Mdata and MissionData on every
 * access. Save writes the mission and its data as two JSON files under the user's Documents
 * folder, and LoadFromFile reads them back from the same layout. Event holds Conditions and
 * Actions, while Waypoint and SpawnObject carry positions as GeoCoordinate.
 */
using System;
using System.Collections.Generic;
using System.Web;
using WCoreWS.Models;
using Newtonsoft.Json;
namespace WMission
{
    public class LMission: Mission
    {
        public LMission()
            : base()
        {
            this.Id = base.Id;
            this.Title = base.Title;
            this.Sim = base.Sim;
            this.Difficulty = base.Difficulty;
            this.Planeicao = base.Planeicao;
            this.Points = base.Points;
            this.Description = base.Description;
            this.Mdata = base.Mdata;
            this.Author = base.Author;
            this.Isactive = base.Isactive;
            this.IsinTest = base.IsinTest;
            this.Createdon = base.Createdon;

            // Stores an empty MissionData through the setter, so Mdata holds serialized JSON and
            // the getter returns an empty payload rather than null.
            this.data = new MissionData();
        }
        public LMission(string mdata)
           : base()
        {
           // The argument is MissionData JSON, not mission JSON; the setter parses it and
           // serializes it again into Mdata.
           this.data= JsonConvert.DeserializeObject<MissionData>(mdata);
        }
		
		public MissionData data
         {
			// Each get deserializes Mdata anew, so changes to the returned object, such as
			// mission.data.Events.Add(e), are lost unless the object is assigned back to data.
			get 
			{
			   if(this.Mdata != null)
			   {
					return JsonConvert.DeserializeObject<MissionData>(this.Mdata);
			   }
			   return null;
			}
			 set
			 {
				// Assigning null stores the JSON text "null", which the getter turns back into
				// null.
				this.Mdata = JsonConvert.SerializeObject(value);
			 }
	    }
		/// <summary>
		/// Writes two files into Documents\SmartCIP\ApplicationData\Missions\Mission_{Id}, creating
		/// that folder if needed: the mission itself and its MissionData. Returns true once both are
		/// written; a failed save or a null argument (which writes nothing) returns false.
		/// </summary>
		public bool Save(MissionData mdata)
		{
			try
			{
				if(mdata!=null)
				{
					// Goes through the setter, so the mission file written next also contains the
					// new data through the public data property.
					this.data = mdata;
					// Path parts are joined with backslashes. Id appears in both the folder and
					// the file names, so missions with the same Id share and overwrite one folder.
					string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\SmartCIP\\ApplicationData\\Missions\\" + "Mission_"+Id;
					System.IO.Directory.CreateDirectory(folder);
					System.IO.File.WriteAllText(folder + "\\mission_" + Id + ".json",JsonConvert.SerializeObject(this));
					// The mission file is written first; if this second write throws, the mission
					// file stays on disk and Save returns false.
					System.IO.File.WriteAllText(folder +"\\MissionData_"+Id+".json", JsonConvert.SerializeObject(this.data));
					return true;
				}
			}
			catch(Exception)
            {

            }
			return false;

		}
		/// <summary>
		/// Returns null if filename cannot be read or parsed. If only the data file fails, the
		/// mission comes back with whatever data its own JSON supplied.
		/// </summary>
		public static LMission LoadFromFile(string filename)
		{
            LMission mission = null;
			try
			{
				mission = JsonConvert.DeserializeObject<LMission>(System.IO.File.ReadAllText(filename));
				// The data file is located from mission.Id in the fixed Documents folder, not next to
				// filename.
				MissionData mdata = JsonConvert.DeserializeObject<MissionData>(System.IO.File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\SmartCIP\\ApplicationData\\Missions\\Mission_" + mission.Id + "\\" + "MissionData_" + mission.Id + ".json"));
                mission.data = mdata;
			}
			catch(Exception)
            {

            }
			return mission;
		}
    }
    public class MissionData
    {
        public int MissionId { get; set; }
        public List<Event> Events { get; set; }
        public List<MissionFile> Files { get; set; }
        public List<Waypoint> Waypoints { get; set; }

        /// <summary>
        /// Lists start empty rather than null, so callers can add to them right away.
        /// </summary>
        public MissionData()
        {
            this.Events= new List<Event>();
            this.Waypoints = new List<Waypoint>();
            this.Files = new List<MissionFile>();
        }
    }
    public class MissionFile
    {
        public MissionFileType Type { get; set; }
        public string Name { get; set; }
        public bool isFolder { get; set; }
    }
    public class Event
    {
        
        public int Id { get; set; }
        public int Order { get; set; }
        public string Label { get; set; }
        public List<Condition> Conditions { get; set; }
        public List<Action> Actions { get; set; }

        public int Points { get; set; }
        public bool isDone { get; set; }

        /// <summary>
        /// Runtime flag left out of JSON, so a loaded event always starts with it false.
        /// </summary>
        [JsonIgnore]
        public bool isRunning { get; set; }
        public int OrderConstraint { get; set; }
        public int MinSecAfterStep { get; set; }
        public Event()
        {
            this.Conditions = new List<Condition>();
            this.Actions = new List<Action>();
        }
        public Waypoint OriginalWpt { get; set; }
    }
    public class Condition
    {
        public int Id { get; set; }
        public ConditionType Type { get; set; }
        public string svType { get; set; }
        public object Value { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }

        public static string[] ConditionTypes = { "GeoPoint", "Altitude", "GroundAltitude", "SpeedGS", "SpeedIAS", "Heading", "SimValue", "Time" };
    }
    public class GCondition
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public string[] TypeValues { get; set; }
    }

    public class Action
    {
        public static string[] ActionTypes = { "Message", "SimValue", "Spawn", "EndMision", "Image" };
        public int Id { get; set; }
        public bool isFailed { get; set; }
        public ActionType Type { get; set; }
        public int MediaType { get; set; }
        public int PreDelaySec { get; set; }
        public int Order { get; set; }
        public int Delay { get; set; }
        /// <summary>
        /// When Trigger is absent from the JSON, Newtonsoft sets it to OnEnter.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(ActionTrigger.OnEnter)]
        public ActionTrigger Trigger { get; set; }
        /// <summary>
        /// A public field of type object: Newtonsoft serializes it like the properties. On reading,
        /// it becomes a JSON token or primitive rather than a typed object.
        /// </summary>
        public Object Value;
    }
    public class Waypoint
    {
        public string Label { get; set; }
        public GeoCoordinatePortable.GeoCoordinate Geo { get; set; }
        public double GroundAltitude { get; set; }
        public double IAS { get; set; }
        public int MnFromTakeoff { get; set; }

        /// <summary>
        /// Coordinates get ten decimals and the other numbers none. MnFromTakeoff ends the text
        /// without a label, and a null Geo throws.
        /// </summary>
        public override string ToString()
        {
            return $"{Label}\r\nLatitude:{Geo.Latitude:0.0000000000}\r\nLongitude:{Geo.Longitude:0.0000000000}" +
                $"\r\nAltitude:{Geo.Altitude:0.}\r\nGSpeed:{Geo.Speed:0.}\r\nHeading:{Geo.Course:0.}" +
                $"\r\nGroundAltitude:{GroundAltitude:0.}\r\nIAS:{IAS:0.}\r\n{MnFromTakeoff:0}\r\n";
        }
    }
    public class SpawnObject{
        public string Title { get; set; }
        public GeoCoordinatePortable.GeoCoordinate Geo { get; set; }
        public double Speed { get; set; }
        public List<GeoCoordinatePortable.GeoCoordinate> Route { get; set; }
    }
    public class Rapport
    {
        public int Id { get; set; }

        public int? Piloteid { get; set; }

        public int? Flotteid { get; set; }

        public string? Avion { get; set; }

        public string? Icaostart { get; set; }

        public string? Icaoend { get; set; }

        public int? Activity { get; set; }

        public int? Sim { get; set; }

        public int? Difficulty { get; set; }

        public long? Timegroundmn { get; set; }

        public long? Timeflightmn { get; set; }

        public DateTime? Startdate { get; set; }

        public DateTime? Startdatefs { get; set; }

        public DateTime? Enddate { get; set; }

        public DateTime? Enddatefs { get; set; }

        public string? Flightdetail { get; set; }

        public long? Distance { get; set; }
        public DateTime Createdon { get; set; }
        public long? Rapportcip { get; set; }

        public char? Categorie { get; set; }

        public DateTime? Correctedon { get; set; }

        public long? Cargo { get; set; }

        public long? Passengers { get; set; }

        public long? Points { get; set; }

        public string? Startname { get; set; }

        public string? Endname { get; set; }

        public DateTime? Submittedon { get; set; }

        public bool? Isneedvalidation { get; set; }
        public bool? Isvalid { get; set; }

        /// <summary>
        /// The array properties have no initializer and stay null unless assigned.
        /// </summary>
        public bool[] Validreason { get; set; }
        public int[] Malus { get; set; }
        public int? Circuitid { get; set; }
        public int? Missionid { get; set; }
    }
    public class MFlightLog
    {
        public DateTime date { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
        public double alt { get; set; }
        public double hdg { get; set; }
    }
}
