// Stand-in for the managed SimConnect client and the simulator behind it (Microsoft Flight
// Simulator and Prepar3D), which cannot run on this machine. One source, built twice: under
// Microsoft.FlightSimulator.SimConnect for the MSFS connector and, with P3D defined, under
// LockheedMartin.Prepar3D.SimConnect for the Prepar3D connector. It holds only the members the
// connectors call, plus SimConnectSimulator, the sim side with which a test or an example plays
// the simulator: variable values per object, system events, the loaded aircraft and flight, and
// what the client sent (events, texts, weather, removals, client data areas).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

#if P3D
namespace LockheedMartin.Prepar3D.SimConnect
#else
namespace Microsoft.FlightSimulator.SimConnect
#endif
{
    public enum SIMCONNECT_DATATYPE { INT32 = 1, FLOAT64 = 4, STRING256 = 9, INITPOSITION = 12, WAYPOINT = 14 }
    public enum SIMCONNECT_PERIOD { SECOND = 4 }
    public enum SIMCONNECT_DATA_REQUEST_FLAG { DEFAULT = 0, CHANGED = 1 }
    public enum SIMCONNECT_SIMOBJECT_TYPE { USER = 0 }
    public enum SIMCONNECT_STATE { OFF = 0, ON = 1 }
    public enum SIMCONNECT_TEXT_TYPE { PRINT_BLACK = 0x100, PRINT_RED = 0x102, PRINT_GREEN = 0x103, PRINT_BLUE = 0x104, PRINT_YELLOW = 0x105 }
    public enum SIMCONNECT_EVENT_FLAG { DEFAULT = 0, GROUPID_IS_PRIORITY = 0x10 }
    public enum SIMCONNECT_DATA_SET_FLAG { DEFAULT = 0 }
    public enum SIMCONNECT_CREATE_CLIENT_DATA_FLAG { DEFAULT = 0 }
    public enum SIMCONNECT_CLIENT_DATA_PERIOD { ON_SET = 3 }
    public enum SIMCONNECT_CLIENT_DATA_REQUEST_FLAG { DEFAULT = 0, CHANGED = 1 }
    public enum SIMCONNECT_CLIENT_DATA_SET_FLAG { DEFAULT = 0 }
    [Flags]
    public enum SIMCONNECT_WAYPOINT_FLAGS : uint { SPEED_REQUESTED = 0x04, WRAP_TO_FIRST = 0x400000 }

    public struct SIMCONNECT_DATA_INITPOSITION
    {
        public double Latitude;
        public double Longitude;
        public double Altitude;
        public double Pitch;
        public double Bank;
        public double Heading;
        public uint OnGround;
        public uint Airspeed;
    }

    public struct SIMCONNECT_DATA_WAYPOINT
    {
        public double Latitude;
        public double Longitude;
        public double Altitude;
        public uint Flags;
        public double ktsSpeed;
    }

    public class SIMCONNECT_RECV { }
    public class SIMCONNECT_RECV_OPEN : SIMCONNECT_RECV { }
    public class SIMCONNECT_RECV_EXCEPTION : SIMCONNECT_RECV { }
    public class SIMCONNECT_RECV_EVENT : SIMCONNECT_RECV
    {
        public uint uEventID;
        public uint dwData;
    }
    public class SIMCONNECT_RECV_EVENT_FRAME : SIMCONNECT_RECV_EVENT
    {
        public float fSimSpeed;
    }
    public class SIMCONNECT_RECV_SYSTEM_STATE : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public string szString;
    }
    public class SIMCONNECT_RECV_SIMOBJECT_DATA : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public uint dwObjectID;
        public uint dwDefineID;
        public object[] dwData;
    }
    public class SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE : SIMCONNECT_RECV_SIMOBJECT_DATA { }
    public class SIMCONNECT_RECV_CLIENT_DATA : SIMCONNECT_RECV_SIMOBJECT_DATA { }
    public class SIMCONNECT_RECV_ASSIGNED_OBJECT_ID : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public uint dwObjectID;
    }

    /// <summary>
    /// The simulator side: one user aircraft (object 0) and the objects created for clients, each
    /// with its variables by name (case ignored, no unit conversion), and what clients sent.
    /// </summary>
    public static class SimConnectSimulator
    {
        internal static readonly object Gate = new object();
        internal static readonly List<SimConnect> Connections = new List<SimConnect>();
        static readonly Dictionary<uint, Dictionary<string, object>> objects = new Dictionary<uint, Dictionary<string, object>>();
        static readonly Dictionary<string, byte[]> areas = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        static readonly List<(string Name, uint Data)> events = new List<(string, uint)>();
        static readonly List<string> calls = new List<string>();
        static readonly List<uint> removed = new List<uint>();
        static uint nextObjectId;

        /// <summary>False: no simulator runs, and opening a connection fails.</summary>
        public static bool Running { get; set; }
        /// <summary>Path answered to the "AircraftLoaded" system state.</summary>
        public static string AircraftLoaded { get; set; }
        /// <summary>Path answered to the "FlightLoaded" system state; FlightLoad sets it.</summary>
        public static string FlightLoaded { get; set; }

        static SimConnectSimulator() { Reset(); }

        public static void Reset()
        {
            lock (Gate)
            {
                foreach (var c in Connections.ToList()) c.Dispose();
                objects.Clear(); areas.Clear(); events.Clear(); calls.Clear(); removed.Clear();
                nextObjectId = 1;
                Running = true;
                AircraftLoaded = "";
                FlightLoaded = "";
            }
        }

        internal static Dictionary<string, object> Store(uint objectId)
        {
            if (!objects.TryGetValue(objectId, out var vars))
                objects[objectId] = vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            return vars;
        }

        public static void Set(string name, object value, uint objectId = 0)
        {
            lock (Gate) Store(objectId)[name] = value;
        }

        public static object Get(string name, uint objectId = 0)
        {
            lock (Gate) return objects.TryGetValue(objectId, out var vars) && vars.TryGetValue(name, out var v) ? v : null;
        }

        /// <summary>Sim events the clients transmitted, by sim event name, with their data.</summary>
        public static List<(string Name, uint Data)> TransmittedEvents { get { lock (Gate) return events.ToList(); } }
        /// <summary>Texts, weather, flight and flight plan loads, as "Call:argument" lines.</summary>
        public static List<string> Calls { get { lock (Gate) return calls.ToList(); } }
        public static List<uint> RemovedObjects { get { lock (Gate) return removed.ToList(); } }

        internal static void Record(string call) { lock (Gate) calls.Add(call); }
        internal static void RecordEvent(string name, uint data) { lock (Gate) events.Add((name, data)); }

        internal static uint Create(string title, SIMCONNECT_DATA_INITPOSITION position)
        {
            uint id = nextObjectId++;
            Store(id)["TITLE"] = title;
            Store(id)["Initial Position"] = position;
            return id;
        }

        internal static void Remove(uint objectId)
        {
            objects.Remove(objectId);
            removed.Add(objectId);
        }

        /// <summary>Raises a system event by name ("Paused", "Pause_EX1", "Frame", ...) to the
        /// clients that subscribed it and left it on.</summary>
        public static void SystemEvent(string name, uint data = 0, float simSpeed = 1)
        {
            lock (Gate) foreach (var c in Connections) c.Notify(name, data, simSpeed);
        }

        /// <summary>The simulator closes: every client gets its QUIT message.</summary>
        public static void Quit()
        {
            lock (Gate) foreach (var c in Connections) c.Enqueue(c.Quit);
        }

        public static byte[] ReadClientData(string name)
        {
            lock (Gate) return areas.TryGetValue(name, out var a) ? (byte[])a.Clone() : new byte[0];
        }

        /// <summary>Writes bytes into a client data area; its subscribers are told.</summary>
        public static void WriteClientData(string name, byte[] data, int offset = 0)
        {
            lock (Gate)
            {
                byte[] area = Area(name, offset + data.Length);
                Array.Copy(data, 0, area, offset, data.Length);
                foreach (var c in Connections) c.ClientDataSet(name);
            }
        }

        internal static byte[] Area(string name, int size)
        {
            if (!areas.TryGetValue(name, out var a)) a = new byte[0];
            if (a.Length < size)
            {
                Array.Resize(ref a, size);
                areas[name] = a;
            }
            return a;
        }
    }

    /// <summary>
    /// One client connection. Messages wait in a queue until ReceiveMessage dispatches them to the
    /// events; all state is locked, since callers poll from timer threads.
    /// </summary>
    public class SimConnect : IDisposable
    {
        public const uint SIMCONNECT_UNUSED = 0xFFFFFFFF;
        public const uint SIMCONNECT_OBJECT_ID_USER = 0;
        public const uint SIMCONNECT_GROUP_PRIORITY_HIGHEST = 1;

        public delegate void RecvOpenEventHandler(SimConnect sender, SIMCONNECT_RECV_OPEN data);
        public delegate void RecvQuitEventHandler(SimConnect sender, SIMCONNECT_RECV data);
        public delegate void RecvExceptionEventHandler(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data);
        public delegate void RecvEventEventHandler(SimConnect sender, SIMCONNECT_RECV_EVENT data);
        public delegate void RecvEventFrameEventHandler(SimConnect sender, SIMCONNECT_RECV_EVENT_FRAME data);
        public delegate void RecvSystemStateEventHandler(SimConnect sender, SIMCONNECT_RECV_SYSTEM_STATE data);
        public delegate void RecvSimobjectDataEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data);
        public delegate void RecvSimobjectDataBytypeEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data);
        public delegate void RecvClientDataEventHandler(SimConnect sender, SIMCONNECT_RECV_CLIENT_DATA data);
        public delegate void RecvAssignedObjectIdEventHandler(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data);

        public event RecvOpenEventHandler OnRecvOpen;
        public event RecvQuitEventHandler OnRecvQuit;
        public event RecvExceptionEventHandler OnRecvException;
        public event RecvEventEventHandler OnRecvEvent;
        public event RecvEventFrameEventHandler OnRecvEventFrame;
        public event RecvSystemStateEventHandler OnRecvSystemState;
        public event RecvSimobjectDataEventHandler OnRecvSimobjectData;
        public event RecvSimobjectDataBytypeEventHandler OnRecvSimobjectDataBytype;
        public event RecvClientDataEventHandler OnRecvClientData;
        public event RecvAssignedObjectIdEventHandler OnRecvAssignedObjectId;

        class Periodic { public uint Request, Define, Object; public bool Changed; public List<object> Last; }
        class ClientRequest { public string Area; public uint Request, Define; public bool Changed; public byte[] Last; }
        class Subscription { public string Name; public bool On = true; }

        readonly Queue<Action> queue = new Queue<Action>();
        readonly Dictionary<uint, List<(string Name, SIMCONNECT_DATATYPE Type)>> definitions = new Dictionary<uint, List<(string, SIMCONNECT_DATATYPE)>>();
        readonly Dictionary<uint, Type> structs = new Dictionary<uint, Type>();
        readonly Dictionary<uint, string> clientEvents = new Dictionary<uint, string>();
        readonly Dictionary<uint, Subscription> systemEvents = new Dictionary<uint, Subscription>();
        readonly List<Periodic> periodic = new List<Periodic>();
        readonly Dictionary<uint, string> areaNames = new Dictionary<uint, string>();
        readonly Dictionary<uint, uint> clientOffsets = new Dictionary<uint, uint>();
        readonly Dictionary<uint, Type> clientStructs = new Dictionary<uint, Type>();
        readonly List<ClientRequest> clientRequests = new List<ClientRequest>();
        bool closed;

        public SimConnect(string szName, IntPtr hWnd, uint UserEventWin32, WaitHandle hEventHandle, uint ConfigIndex)
        {
            lock (SimConnectSimulator.Gate)
            {
                if (!SimConnectSimulator.Running)
                    throw new COMException("Error HRESULT E_FAIL has been returned from a call to a COM component.", unchecked((int)0x80004005));
                SimConnectSimulator.Connections.Add(this);
                Enqueue(() => OnRecvOpen?.Invoke(this, new SIMCONNECT_RECV_OPEN()));
            }
        }

        static uint Id(Enum e) => Convert.ToUInt32(e, CultureInfo.InvariantCulture);

        internal void Enqueue(Action message)
        {
            lock (SimConnectSimulator.Gate) if (!closed) queue.Enqueue(message);
        }

        internal void Quit() => OnRecvQuit?.Invoke(this, new SIMCONNECT_RECV());

        public void Dispose()
        {
            lock (SimConnectSimulator.Gate)
            {
                closed = true;
                queue.Clear();
                SimConnectSimulator.Connections.Remove(this);
            }
        }

        /// <summary>Dispatches the waiting messages, the periodic requests' among them.</summary>
        public void ReceiveMessage()
        {
            lock (SimConnectSimulator.Gate)
            {
                if (closed) throw new COMException("The connection is closed.");
                foreach (var p in periodic)
                {
                    List<object> values = Values(p.Define, p.Object);
                    if (p.Changed && p.Last != null && values.SequenceEqual(p.Last)) continue;
                    p.Last = values;
                    var data = new SIMCONNECT_RECV_SIMOBJECT_DATA { dwRequestID = p.Request, dwObjectID = p.Object, dwDefineID = p.Define, dwData = new[] { Build(p.Define, values) } };
                    queue.Enqueue(() => OnRecvSimobjectData?.Invoke(this, data));
                }
            }
            while (true)
            {
                Action message;
                lock (SimConnectSimulator.Gate)
                {
                    if (closed || queue.Count == 0) return;
                    message = queue.Dequeue();
                }
                message();
            }
        }

        #region Data definitions

        public void AddToDataDefinition(Enum DefineID, string DatumName, string UnitsName, SIMCONNECT_DATATYPE DatumType, float fEpsilon, uint DatumID)
        {
            lock (SimConnectSimulator.Gate)
            {
                if (!definitions.TryGetValue(Id(DefineID), out var datums)) definitions[Id(DefineID)] = datums = new List<(string, SIMCONNECT_DATATYPE)>();
                datums.Add((DatumName, DatumType));
            }
        }

        public void ClearDataDefinition(Enum DefineID)
        {
            lock (SimConnectSimulator.Gate) definitions.Remove(Id(DefineID));
        }

        public void RegisterDataDefineStruct<T>(Enum dwID)
        {
            lock (SimConnectSimulator.Gate) structs[Id(dwID)] = typeof(T);
        }

        List<object> Values(uint define, uint objectId)
        {
            var vars = SimConnectSimulator.Store(objectId);
            return definitions.TryGetValue(define, out var datums)
                ? datums.Select(d => vars.TryGetValue(d.Name, out var v) ? v : null).ToList()
                : new List<object>();
        }

        /// <summary>The registered type filled from the values, in field order (an array field
        /// takes SizeConst values), through its marshalled layout as the simulator sends it.</summary>
        object Build(uint define, List<object> values)
        {
            Type t = structs.TryGetValue(define, out var st) ? st : typeof(double);
            if (t.IsPrimitive) return t == typeof(double) ? ToDouble(values.FirstOrDefault()) : Convert.ChangeType(ToLong(values.FirstOrDefault()), t);
            byte[] buffer = new byte[Marshal.SizeOf(t)];
            int next = 0;
            foreach (FieldInfo f in Fields(t))
            {
                int at = (int)Marshal.OffsetOf(t, f.Name);
                int size = f.GetCustomAttribute<MarshalAsAttribute>()?.SizeConst ?? 0;
                if (f.FieldType.IsArray)
                {
                    Type element = f.FieldType.GetElementType();
                    for (int i = 0; i < size; i++) Put(buffer, at + i * Marshal.SizeOf(element), element, next < values.Count ? values[next++] : null, 0);
                }
                else Put(buffer, at, f.FieldType, next < values.Count ? values[next++] : null, size);
            }
            IntPtr ptr = Marshal.AllocHGlobal(buffer.Length);
            try
            {
                Marshal.Copy(buffer, 0, ptr, buffer.Length);
                return Marshal.PtrToStructure(ptr, t);
            }
            finally { Marshal.FreeHGlobal(ptr); }
        }

        static IEnumerable<FieldInfo> Fields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(f => f.MetadataToken);

        static double ToDouble(object v) => v == null ? 0 : Convert.ToDouble(v, CultureInfo.InvariantCulture);
        static long ToLong(object v) => v is double d ? (long)d : v == null ? 0 : Convert.ToInt64(v, CultureInfo.InvariantCulture);

        static void Put(byte[] buffer, int at, Type type, object value, int size)
        {
            byte[] raw;
            if (type == typeof(string))
            {
                raw = Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture) ?? "");
                Array.Resize(ref raw, Math.Min(raw.Length, size - 1));
            }
            else if (type == typeof(double)) raw = BitConverter.GetBytes(ToDouble(value));
            else if (type == typeof(float)) raw = BitConverter.GetBytes((float)ToDouble(value));
            else if (type == typeof(long)) raw = BitConverter.GetBytes(ToLong(value));
            else if (type == typeof(short)) raw = BitConverter.GetBytes((short)ToLong(value));
            else raw = BitConverter.GetBytes((int)ToLong(value)); // int, uint and bool (a 4-byte BOOL)
            Array.Copy(raw, 0, buffer, at, raw.Length);
        }

        /// <summary>The values a write carries, in datum order: one INITPOSITION or WAYPOINT datum
        /// takes the whole value, an object[] gives one value per element, a structure one per
        /// field (an array field one per element).</summary>
        static List<object> Flatten(object data, List<(string Name, SIMCONNECT_DATATYPE Type)> datums)
        {
            if (datums.Count == 1 && (datums[0].Type == SIMCONNECT_DATATYPE.INITPOSITION || datums[0].Type == SIMCONNECT_DATATYPE.WAYPOINT)) return new List<object> { data };
            if (data is object[] items) return items.ToList();
            Type t = data.GetType();
            if (t.IsPrimitive || t == typeof(string)) return new List<object> { data };
            var values = new List<object>();
            foreach (FieldInfo f in Fields(t))
            {
                object v = f.GetValue(data);
                if (v is Array a) values.AddRange(a.Cast<object>());
                else values.Add(v);
            }
            return values;
        }

        public void SetDataOnSimObject(Enum DefineID, uint ObjectID, SIMCONNECT_DATA_SET_FLAG Flags, object pDataSet)
        {
            lock (SimConnectSimulator.Gate)
            {
                if (!definitions.TryGetValue(Id(DefineID), out var datums)) return;
                List<object> values = Flatten(pDataSet, datums);
                var vars = SimConnectSimulator.Store(ObjectID);
                for (int i = 0; i < datums.Count && i < values.Count; i++) vars[datums[i].Name] = values[i];
            }
        }

        public void RequestDataOnSimObjectType(Enum RequestID, Enum DefineID, uint dwRadiusMeters, SIMCONNECT_SIMOBJECT_TYPE type)
        {
            lock (SimConnectSimulator.Gate)
            {
                var data = new SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE { dwRequestID = Id(RequestID), dwDefineID = Id(DefineID), dwData = new[] { Build(Id(DefineID), Values(Id(DefineID), 0)) } };
                Enqueue(() => OnRecvSimobjectDataBytype?.Invoke(this, data));
            }
        }

        /// <summary>A periodic request: checked at every ReceiveMessage, sent when CHANGED is not
        /// asked or when the values differ from the last send.</summary>
        public void RequestDataOnSimObject(Enum RequestID, Enum DefineID, uint ObjectID, SIMCONNECT_PERIOD Period, SIMCONNECT_DATA_REQUEST_FLAG Flags, uint origin, uint interval, uint limit)
        {
            lock (SimConnectSimulator.Gate)
            {
                periodic.RemoveAll(p => p.Request == Id(RequestID));
                periodic.Add(new Periodic { Request = Id(RequestID), Define = Id(DefineID), Object = ObjectID, Changed = Flags == SIMCONNECT_DATA_REQUEST_FLAG.CHANGED });
            }
        }

        #endregion

        #region Events and system state

        public void MapClientEventToSimEvent(Enum EventID, string EventName)
        {
            lock (SimConnectSimulator.Gate) clientEvents[Id(EventID)] = EventName;
        }

        /// <summary>Groups only order notifications between clients; the stand-in has one.</summary>
        public void AddClientEventToNotificationGroup(Enum GroupID, Enum EventID, bool bMaskable) { }

        public void SetNotificationGroupPriority(Enum GroupID, uint uPriority) { }

        /// <summary>Only an event mapped to a sim event reaches the simulator.</summary>
        public void TransmitClientEvent(uint ObjectID, Enum EventID, uint dwData, Enum GroupID, SIMCONNECT_EVENT_FLAG Flags)
        {
            string name;
            lock (SimConnectSimulator.Gate) if (!clientEvents.TryGetValue(Id(EventID), out name)) return;
            SimConnectSimulator.RecordEvent(name, dwData);
        }

        public void SubscribeToSystemEvent(Enum EventID, string SystemEventName)
        {
            lock (SimConnectSimulator.Gate) systemEvents[Id(EventID)] = new Subscription { Name = SystemEventName };
        }

        public void SetSystemEventState(Enum EventID, SIMCONNECT_STATE dwState)
        {
            lock (SimConnectSimulator.Gate) if (systemEvents.TryGetValue(Id(EventID), out var s)) s.On = dwState == SIMCONNECT_STATE.ON;
        }

        internal void Notify(string name, uint data, float simSpeed)
        {
            foreach (var s in systemEvents.Where(s => s.Value.On && string.Equals(s.Value.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                uint id = s.Key;
                if (string.Equals(name, "Frame", StringComparison.OrdinalIgnoreCase))
                    Enqueue(() => OnRecvEventFrame?.Invoke(this, new SIMCONNECT_RECV_EVENT_FRAME { uEventID = id, dwData = data, fSimSpeed = simSpeed }));
                else
                    Enqueue(() => OnRecvEvent?.Invoke(this, new SIMCONNECT_RECV_EVENT { uEventID = id, dwData = data }));
            }
        }

        public void RequestSystemState(Enum RequestID, string szState)
        {
            lock (SimConnectSimulator.Gate)
            {
                string answer = szState == "AircraftLoaded" ? SimConnectSimulator.AircraftLoaded : szState == "FlightLoaded" ? SimConnectSimulator.FlightLoaded : "";
                var data = new SIMCONNECT_RECV_SYSTEM_STATE { dwRequestID = Id(RequestID), szString = answer };
                Enqueue(() => OnRecvSystemState?.Invoke(this, data));
            }
        }

        public void FlightLoad(string szFileName)
        {
            SimConnectSimulator.FlightLoaded = szFileName;
            SimConnectSimulator.Record("FlightLoad:" + szFileName);
        }

        public void FlightPlanLoad(string szFileName) => SimConnectSimulator.Record("FlightPlanLoad:" + szFileName);

        public void Text(SIMCONNECT_TEXT_TYPE type, float fTimeSeconds, Enum EventID, object pDataSet) =>
            SimConnectSimulator.Record($"Text:{type}:{fTimeSeconds.ToString(CultureInfo.InvariantCulture)}:{pDataSet}");

        public void WeatherSetObservation(uint Seconds, string szMETAR) => SimConnectSimulator.Record($"WeatherSetObservation:{Seconds}:{szMETAR}");

        public void WeatherSetModeTheme(string szThemeName) => SimConnectSimulator.Record("WeatherSetModeTheme:" + szThemeName);

        #endregion

        #region AI objects

        void Assign(uint request, uint objectId) =>
            Enqueue(() => OnRecvAssignedObjectId?.Invoke(this, new SIMCONNECT_RECV_ASSIGNED_OBJECT_ID { dwRequestID = request, dwObjectID = objectId }));

        public void AICreateNonATCAircraft(string szContainerTitle, string szTailNumber, SIMCONNECT_DATA_INITPOSITION InitPos, Enum RequestID)
        {
            lock (SimConnectSimulator.Gate)
            {
                uint id = SimConnectSimulator.Create(szContainerTitle, InitPos);
                SimConnectSimulator.Store(id)["ATC ID"] = szTailNumber;
                Assign(Id(RequestID), id);
            }
        }

        public void AICreateSimulatedObject(string szContainerTitle, SIMCONNECT_DATA_INITPOSITION InitPos, Enum RequestID)
        {
            lock (SimConnectSimulator.Gate) Assign(Id(RequestID), SimConnectSimulator.Create(szContainerTitle, InitPos));
        }

        public void AIRemoveObject(uint ObjectID, Enum RequestID)
        {
            lock (SimConnectSimulator.Gate) SimConnectSimulator.Remove(ObjectID);
        }

        #endregion

        #region Client data

        public void MapClientDataNameToID(string szClientDataName, Enum ClientDataID)
        {
            lock (SimConnectSimulator.Gate) areaNames[Id(ClientDataID)] = szClientDataName;
        }

        public void CreateClientData(Enum ClientDataID, uint dwSize, SIMCONNECT_CREATE_CLIENT_DATA_FLAG Flags)
        {
            lock (SimConnectSimulator.Gate) SimConnectSimulator.Area(areaNames[Id(ClientDataID)], (int)dwSize);
        }

        public void AddToClientDataDefinition(Enum DefineID, uint dwOffset, uint dwSizeOrType, float fEpsilon, uint DatumID)
        {
            lock (SimConnectSimulator.Gate) clientOffsets[Id(DefineID)] = dwOffset;
        }

        public void ClearClientDataDefinition(Enum DefineID)
        {
            lock (SimConnectSimulator.Gate) clientOffsets.Remove(Id(DefineID));
        }

        public void RegisterStruct<RECV, T>(Enum dwID) where RECV : SIMCONNECT_RECV
        {
            lock (SimConnectSimulator.Gate) clientStructs[Id(dwID)] = typeof(T);
        }

        public void RequestClientData(Enum ClientDataID, Enum RequestID, Enum DefineID, SIMCONNECT_CLIENT_DATA_PERIOD Period, SIMCONNECT_CLIENT_DATA_REQUEST_FLAG Flags, uint origin, uint interval, uint limit)
        {
            lock (SimConnectSimulator.Gate)
            {
                clientRequests.RemoveAll(r => r.Request == Id(RequestID));
                clientRequests.Add(new ClientRequest { Area = areaNames[Id(ClientDataID)], Request = Id(RequestID), Define = Id(DefineID), Changed = Flags == SIMCONNECT_CLIENT_DATA_REQUEST_FLAG.CHANGED });
            }
        }

        public void SetClientData(Enum ClientDataID, Enum DefineID, SIMCONNECT_CLIENT_DATA_SET_FLAG Flags, uint dwReserved, object pDataSet)
        {
            byte[] bytes = new byte[Marshal.SizeOf(pDataSet)];
            IntPtr ptr = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.StructureToPtr(pDataSet, ptr, false);
                Marshal.Copy(ptr, bytes, 0, bytes.Length);
            }
            finally { Marshal.FreeHGlobal(ptr); }
            string area;
            uint offset;
            lock (SimConnectSimulator.Gate)
            {
                area = areaNames[Id(ClientDataID)];
                clientOffsets.TryGetValue(Id(DefineID), out offset);
            }
            SimConnectSimulator.WriteClientData(area, bytes, (int)offset);
        }

        /// <summary>An area was set: each request on it gets the registered type built from the
        /// bytes of its definition (with CHANGED, only when they differ from the last send).</summary>
        internal void ClientDataSet(string area)
        {
            foreach (var r in clientRequests.Where(r => string.Equals(r.Area, area, StringComparison.OrdinalIgnoreCase)))
            {
                Type t = clientStructs[r.Define];
                clientOffsets.TryGetValue(r.Define, out uint offset);
                byte[] slice = new byte[Marshal.SizeOf(t)];
                byte[] bytes = SimConnectSimulator.Area(area, (int)offset + slice.Length);
                Array.Copy(bytes, (int)offset, slice, 0, slice.Length);
                if (r.Changed && r.Last != null && slice.SequenceEqual(r.Last)) continue;
                r.Last = slice;
                IntPtr ptr = Marshal.AllocHGlobal(slice.Length);
                object value;
                try
                {
                    Marshal.Copy(slice, 0, ptr, slice.Length);
                    value = Marshal.PtrToStructure(ptr, t);
                }
                finally { Marshal.FreeHGlobal(ptr); }
                var data = new SIMCONNECT_RECV_CLIENT_DATA { dwRequestID = r.Request, dwDefineID = r.Define, dwData = new[] { value } };
                Enqueue(() => OnRecvClientData?.Invoke(this, data));
            }
        }

        #endregion
    }
}
