/*
 * Wraps one SimConnect session with Flight Simulator 2020. Connect registers data definitions,
 * event mappings and system-event subscriptions. A one-second timer then requests the user
 * aircraft's sim, plane, autopilot and radio structs, and the replies, pumped by
 * ReceiveSimConnectMessage from the host window's message loop, update the SimData snapshot in
 * Current and raise FS events for pauses, aircraft changes, crashes, slew and rate changes. When
 * an aircraft loads, its folder is searched for under the community and package roots to read its
 * type designator, editor and payload stations, and isFullLoaded and isFirstData gate payload
 * polling on that. Writers push payload, fuel, pause, sim rate, time, position, weather and single
 * simvars, and spawn, move and remove AI traffic whose object ids come back through
 * TrafficObjectAssigned; SetWindowHandle and the folder setters belong before Connect, and Start
 * only after it.
 */
using PrilaVex;
using CCalsario;
using GeoCoordinatePortable;
using Microsoft.FlightSimulator.SimConnect;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace CFS2020
{
    /// <summary>
    /// The timer tick runs on a thread-pool thread, as System.Timers.Timer does, while the receive
    /// handlers run on whichever thread calls ReceiveSimConnectMessage, and both read or replace
    /// members of _curData.
    /// </summary>
    public class SimConnectFS2 : IBaseSimConnectWrapper, IFlightShareTraffic
    {
        /// <summary>
        /// Window that SimConnect posts its notification message to; Connect hands it to the
        /// SimConnect constructor, so SetWindowHandle has to run first.
        /// </summary>
        private IntPtr wHandle;
        /// <summary>
        /// Message id passed to SimConnect and returned by GetUserSimConnectWinEvent; the host
        /// window watches for it and then calls ReceiveSimConnectMessage.
        /// </summary>
        private const int WM_USER_SIMCONNECT = 1026;

        /// <summary>
        /// Null before Connect and after Disconnect; only Disconnect, WriteMessage and WriteSimVar
        /// test for null before using it.
        /// </summary>
        private SimConnect simconnect = null;
        /// <summary>
        /// The one notification group: the two sim-rate events are added to it, and the pause, rate
        /// and generic transmits name it as their group.
        /// </summary>
        private enum NotificationGroup
        {
            group1 = 0
        }
        public event EventHandler<FSEventArgs> RaiseFSEvent;
        private System.Timers.Timer Timer1;
        /// <summary>
        /// True until payload stations are built for the current aircraft; an aircraft switch sets
        /// it back so InitPayload2 runs again, and the timer polls station weights only while it is
        /// false.
        /// </summary>
        private bool isFirstData = true;
        /// <summary>
        /// Replaced by a fresh SimData on every Connect, so values from an earlier session do not
        /// carry over.
        /// </summary>
        private SimData _curData = null;
        /// <summary>
        /// Object id of the latest object from SpawnObject, set when its AISpawn request is
        /// answered; DespawnLastObject removes it, and 0 means there is nothing to remove.
        /// </summary>
        private uint LastAIaircraftId;
        /// <summary>
        /// Created once with the wrapper and kept across reconnects; it is told of each open and
        /// each disconnect.
        /// </summary>
        private readonly CMobiFlight _mobiFlight = new CMobiFlight();

        /// <summary>
        /// Snapshot the receive handlers update; null until the first Connect.
        /// </summary>
        public SimData Current
        {
            get { return _curData; }
        }

        /// <summary>
        /// The MobiFlight bridge on this connection: L-vars and calculator code.
        /// </summary>
        public CMobiFlight MobiFlight
        {
            get { return _mobiFlight; }
        }

        /// <summary>
        /// Community folder, searched first for the loaded aircraft's folder.
        /// </summary>
        private string _SimFolder;
        /// <summary>
        /// Sim root whose StreamedPackages, packages and OneStore subfolders are searched after the
        /// community folder.
        /// </summary>
        private string _RootFolder;

        /// <summary>
        /// Sets only the community folder; a root folder set earlier stays in place.
        /// </summary>
        public void SetSimFolder(string folder)
        {
            _SimFolder = folder;
        }

        public void SetSimFolders(string communityFolder, string rootFolder)
        {
            _SimFolder = communityFolder;
            _RootFolder = rootFolder;
        }

        /// <summary>
        /// Returns "OK", "KO:sim" or the COM error text; the timer is created here but only runs
        /// after Start.
        /// </summary>
        public string Connect()
        {
            string ret = "KO";
            try
            {
                // Passing wHandle and the message id makes SimConnect post to the host window,
                // which must then call ReceiveSimConnectMessage for any handler below to run.
                simconnect = new SimConnect("FS2020", wHandle, WM_USER_SIMCONNECT, null, 0);
                if (simconnect == null)
                    return "KO:sim";

                _curData = new SimData(SimType.FS2020);
                // Definitions live on one connection, so a new one registers the written variables
                // again.
                _writeDefIds.Clear();
                // Registers definitions and handlers on the new connection; its own COMException
                // catch means a partial registration still reports "OK" here.
                initDataRequest();

                Timer1 = new System.Timers.Timer(1000);
                Timer1.Elapsed += new ElapsedEventHandler(timer1_Tick);
                
                ret = "OK";
            }
            catch (COMException ex)
            {
                ret = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Needs Connect first, since Timer1 is only created there.
        /// </summary>
        public void Start()
        {
            Timer1.Start();
        }

        public void Stop()
        {
            // Stops polling but keeps the connection and its handlers.
            Timer1.Stop();
        }

        /// <summary>
        /// The host window compares incoming message ids with this value to know when to pump
        /// SimConnect.
        /// </summary>
        public int GetUserSimConnectWinEvent()
        {
            return WM_USER_SIMCONNECT;
        }

        /// <summary>
        /// Dispatches the queued SimConnect messages synchronously, on the calling thread, to the
        /// handlers added in initDataRequest; after Disconnect the exception from the null
        /// connection is swallowed too, so the call does nothing.
        /// </summary>
        public void ReceiveSimConnectMessage()
        {
            try
            {
                simconnect.ReceiveMessage();
            }
            catch { } // "catch(Exception){}" hides all errors.  
        }

        public void SetWindowHandle(IntPtr _hWnd)
        {
            wHandle = _hWnd;
        }

        /// <summary>
        /// Repeat calls are harmless: once the first call has cleared simconnect, the null check
        /// returns at once.
        /// </summary>
        public void Disconnect()
        {
            if (simconnect == null) return;

            // Polling stops first, so the timer issues no new requests while the connection is
            // taken down.
            Timer1.Stop();
            simconnect.OnRecvOpen -= new SimConnect.RecvOpenEventHandler(simconnect_OnRecvOpen);
            simconnect.OnRecvQuit -= new SimConnect.RecvQuitEventHandler(simconnect_OnRecvQuit);
            simconnect.OnRecvException -= new SimConnect.RecvExceptionEventHandler(simconnect_OnRecvException);
            simconnect.OnRecvSimobjectDataBytype -= new SimConnect.RecvSimobjectDataBytypeEventHandler(simconnect_OnRecvSimobjectDataBytype);
            simconnect.OnRecvSimobjectData -= new SimConnect.RecvSimobjectDataEventHandler(simconnect_OnRecvSimobjectData);
            simconnect.OnRecvSystemState -= new SimConnect.RecvSystemStateEventHandler(simconnect_OnRecvSysEvent);
            simconnect.OnRecvEvent -= new SimConnect.RecvEventEventHandler(simconnect_OnRecvEvent);
            simconnect.OnRecvClientData -= new SimConnect.RecvClientDataEventHandler(simconnect_OnRecvClientData);
            
            // MobiFlight hears of the disconnect while the connection still exists; the connection
            // is disposed only afterwards.
            _mobiFlight.OnDisconnected();
            simconnect.Dispose();
            simconnect = null;
        }

        public void LoadFlight(string file)
        {
            // Loads a saved flight file; nothing catches here, so it throws when not connected.
            simconnect.FlightLoad(file);
        }
        /// <summary>
        /// Runs once per connection from Connect. Each AddToDataDefinition appends a field, so for
        /// every definition the order of calls must match the field order of the struct registered
        /// for it; a COMException stops registration where it happened and is swallowed.
        /// </summary>
        public void initDataRequest()
        {
            try
            {
                simconnect.OnRecvOpen += new SimConnect.RecvOpenEventHandler(simconnect_OnRecvOpen);
                simconnect.OnRecvQuit += new SimConnect.RecvQuitEventHandler(simconnect_OnRecvQuit);
                simconnect.OnRecvException += new SimConnect.RecvExceptionEventHandler(simconnect_OnRecvException);

                // listeSimVar -> [SimVarDef]   : field(order:int, Name:string, Unit:string, type:SIMCONNECT_DATATYPE, DEFINITIONS:Def, [DATA_REQUESTS]:Def)
                // DATA_REQUESTS = Def = CATEGORIE demandée
                foreach (SimVarDef vdef in _curData.VarDefs.OrderBy(x => x.Order))
                {
                    // OUTPUT (READ) 
                    simconnect.AddToDataDefinition(vdef.Def, vdef.Name, vdef.Unit, (SIMCONNECT_DATATYPE)vdef.FSType, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                }

                // INITPOSITION definition for spawns. The TrafficPosition fields that follow are
                // eleven, in this order, and TrafficInjectionData must mirror them for
                // MoveTrafficAircraft.
                simconnect.AddToDataDefinition(DEFINITIONS.PlaneInit, "Initial Position", "", SIMCONNECT_DATATYPE.INITPOSITION, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "PLANE LATITUDE", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "PLANE LONGITUDE", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "PLANE ALTITUDE", "feet", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "PLANE PITCH DEGREES", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "PLANE BANK DEGREES", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "PLANE HEADING DEGREES TRUE", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "VELOCITY WORLD X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "VELOCITY WORLD Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "VELOCITY WORLD Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "GROUND VELOCITY", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficPosition, "SIM ON GROUND", "Bool", SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Binds the eleven fields to TrafficInjectionData so SetDataOnSimObject can
                // marshal that struct.
                simconnect.RegisterDataDefineStruct<TrafficInjectionData>(DEFINITIONS.TrafficPosition);

                // Velocity-only definition of three fields, X, Z and ground speed, written by
                // UpdateTrafficAircraftVelocity; Y is left out.
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficVelocityData, "VELOCITY WORLD X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficVelocityData, "VELOCITY WORLD Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.TrafficVelocityData, "GROUND VELOCITY", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.RegisterDataDefineStruct<TrafficVelocityData>(DEFINITIONS.TrafficVelocityData);

                // User-aircraft move definition for MovePlane: altitude here is in meters, where
                // the traffic definition uses feet, and PositionData must match these seven fields
                // in order.
                simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "PLANE ALTITUDE", "meters", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "Plane Pitch Degrees", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "Plane Bank Degrees", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "Plane Heading Degrees True", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "GROUND VELOCITY", "Knots", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Structs that the by-type replies to timer1_Tick are unmarshalled into; the
                // handler reads each one back as dwData[0].
                simconnect.RegisterDataDefineStruct<StSim>(DEFINITIONS.Sim);
                simconnect.RegisterDataDefineStruct<StPlane>(DEFINITIONS.Plane);
                simconnect.RegisterDataDefineStruct<StAutoPilot>(DEFINITIONS.AutoPilot);
                simconnect.RegisterDataDefineStruct<StNavCom>(DEFINITIONS.NavCom);
                // By-type replies carry the polled structs and payload weights, and plain object
                // replies carry the periodic refresh and exit requests.
                simconnect.OnRecvSimobjectDataBytype += new SimConnect.RecvSimobjectDataBytypeEventHandler(simconnect_OnRecvSimobjectDataBytype);
                simconnect.OnRecvSimobjectData += new SimConnect.RecvSimobjectDataEventHandler(simconnect_OnRecvSimobjectData);

                simconnect.OnRecvAssignedObjectId += new SimConnect.RecvAssignedObjectIdEventHandler(simconnect_OnRecvAssignedObjectId);
                simconnect.OnRecvClientData += new SimConnect.RecvClientDataEventHandler(simconnect_OnRecvClientData);
                simconnect.OnRecvSystemState += new SimConnect.RecvSystemStateEventHandler(simconnect_OnRecvSysEvent);
                
                // Asks once for the loaded aircraft's cfg path; the answer reaches
                // simconnect_OnRecvSysEvent, which runs AircraftLoaded.
                simconnect.RequestSystemState(DATA_REQUESTS.ACPath, "AircraftLoaded");
                // READ & WRITE 
                simconnect.MapClientEventToSimEvent(EVENTS.PAUSE, "PAUSE_ON");
                simconnect.MapClientEventToSimEvent(EVENTS.UNPAUSE, "PAUSE_OFF");
                simconnect.MapClientEventToSimEvent(EVENTS.PAUSE_SET, "PAUSE_SET");
                simconnect.MapClientEventToSimEvent(EVENTS.PAUSE_EX1_SET, "PAUSE_EX1_SET");
                simconnect.MapClientEventToSimEvent(EVENTS.SIM_RATE_DECR, "SIM_RATE_DECR");
                // Only the two rate events are added to group1, the group their transmits in
                // SetSimulationRate name.
                simconnect.AddClientEventToNotificationGroup(NotificationGroup.group1, EVENTS.SIM_RATE_DECR, false);
                simconnect.MapClientEventToSimEvent(EVENTS.SIM_RATE_INCR, "SIM_RATE_INCR");
                simconnect.AddClientEventToNotificationGroup(NotificationGroup.group1, EVENTS.SIM_RATE_INCR, false);

                // READ
                simconnect.AddToDataDefinition(DEFINITION.RefreshDataStruct, "Plane Heading Degrees True", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // With the heading line above, RefreshDataStruct holds heading, pushback state and
                // parking brake in that order, and the RefreshDataStruct type must keep that
                // layout.
                simconnect.AddToDataDefinition(DEFINITION.RefreshDataStruct, "Pushback State", "Enum", SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITION.RefreshDataStruct, "Brake Parking Position", "Bool", SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                // Pushback wait and the six body velocity and rotation values each get a one-field
                // definition, registered below as a bare int or double, so each can be written
                // alone through PSetData or SetData.
                simconnect.AddToDataDefinition(DEFINITION.PushbackWait, "Pushback Wait", "Bool", SIMCONNECT_DATATYPE.INT32, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITION.VelocityX, "Velocity Body X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITION.VelocityY, "Velocity Body Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITION.VelocityZ, "Velocity Body Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                simconnect.AddToDataDefinition(DEFINITION.RotationX, "Rotation Velocity Body X", "degrees per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITION.RotationY, "Rotation Velocity Body Y", "degrees per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.AddToDataDefinition(DEFINITION.RotationZ, "Rotation Velocity Body Z", "degrees per second", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);

                // Twenty exit slots, indices 0 to 19, each read as a double; the open-state loop
                // below uses the same count, and both fill ExitDataStruct.
                for (uint i = 0; i < 20; i++)
                {
                    simconnect.AddToDataDefinition(DEFINITION.ExitTypeStruct, string.Format("Exit Type:{0}", i),
                                                    "Enum", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                }

                for (uint i = 0; i < 20; i++)
                {
                    simconnect.AddToDataDefinition(DEFINITION.ExitOpenStruct, string.Format("Exit Open:{0}", i),
                                                    "percent over 100", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                }

                // SetFuel writes one level to every tank through the eleven tank level variables of
                // VarDefs, in their order.
                foreach (SimVarDef level in _curData.VarDefs.Where(x => x.Name.StartsWith("FUEL TANK") && x.Name.EndsWith(" LEVEL")))
                {
                    // Each variable keeps its own unit but is always written as FLOAT64, whatever
                    // FSType VarDefs gives it.
                    simconnect.AddToDataDefinition(DEFINITION.SetFuel, level.Name, level.Unit, SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                }

                // ExitDataStruct serves both the type and the open definitions, since both hold
                // twenty doubles.
                simconnect.RegisterDataDefineStruct<RefreshDataStruct>(DEFINITION.RefreshDataStruct);
                simconnect.RegisterDataDefineStruct<ExitDataStruct>(DEFINITION.ExitTypeStruct);
                simconnect.RegisterDataDefineStruct<ExitDataStruct>(DEFINITION.ExitOpenStruct);
                
                // 20200622 new system for GROUND SERVICES
                simconnect.RegisterDataDefineStruct<int>(DEFINITION.PushbackWait); // out
                simconnect.RegisterDataDefineStruct<double>(DEFINITION.VelocityX); // in 
                simconnect.RegisterDataDefineStruct<double>(DEFINITION.VelocityY); // in 
                simconnect.RegisterDataDefineStruct<double>(DEFINITION.VelocityZ); // in 
                simconnect.RegisterDataDefineStruct<double>(DEFINITION.RotationX); // in 
                simconnect.RegisterDataDefineStruct<double>(DEFINITION.RotationY); // in 
                simconnect.RegisterDataDefineStruct<double>(DEFINITION.RotationZ); // in 
                
                // Ground-service events fired through PTransmitEvent.
                simconnect.MapClientEventToSimEvent(TEvents.TOGGLE_PUSHBACK, "TOGGLE_PUSHBACK");
                simconnect.MapClientEventToSimEvent(TEvents.TOGGLE_JETWAY, "TOGGLE_JETWAY");
                simconnect.MapClientEventToSimEvent(TEvents.TOGGLE_AIRCRAFT_EXIT, "TOGGLE_AIRCRAFT_EXIT");
                simconnect.MapClientEventToSimEvent(TEvents.TOGGLE_PARKING_BRAKES, "PARKING_BRAKES");
                simconnect.MapClientEventToSimEvent(TEvents.TOGGLE_RAMPTRUCK, "TOGGLE_RAMPTRUCK");
                simconnect.MapClientEventToSimEvent(TEvents.SET_TUG_HEADING, "KEY_TUG_HEADING"); // PARAM = Heading parking position
                simconnect.MapClientEventToSimEvent(TEvents.REQUEST_FUEL, "REQUEST_FUEL_KEY");
                simconnect.MapClientEventToSimEvent(TEvents.REQUEST_LUGGAGE, "REQUEST_LUGGAGE");
                simconnect.MapClientEventToSimEvent(TEvents.REQUEST_POWER_SUPPLY, "REQUEST_POWER_SUPPLY");
                simconnect.MapClientEventToSimEvent(TEvents.REQUEST_CATERING, "REQUEST_CATERING");

                // With period SECOND and flag CHANGED, the sim sends these three at most once a
                // second and only when a value has changed; the replies go through ReceiveData to
                // DataReceived, not into _curData.
                simconnect.RequestDataOnSimObject(DATA_REQUESTS.RefreshDataRequest, DEFINITION.RefreshDataStruct, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0);
                simconnect.RequestDataOnSimObject(DATA_REQUESTS.ExitTypeRequest, DEFINITION.ExitTypeStruct, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0);
                simconnect.RequestDataOnSimObject(DATA_REQUESTS.ExitOpenRequest, DEFINITION.ExitOpenStruct, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0);

                // Maps every client event that SimData lists to its sim event name, so these ids
                // can be transmitted later.
                foreach (System.Enum ev in _curData.Events.Keys)
                {
                    simconnect.MapClientEventToSimEvent(ev, _curData.Events[ev]);
                }

                // catch notification events
                simconnect.OnRecvEvent += new SimConnect.RecvEventEventHandler(simconnect_OnRecvEvent);

                // Subscribed last, after the event handler is attached.
                subscribeToSystemEvent();
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// Subscribes to eight system events but switches only the three pause events on; the
        /// others stay off, so their cases in simconnect_OnRecvEvent are not reached while they
        /// remain off.
        /// </summary>
        private void subscribeToSystemEvent()
        {
            simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.AIRLOADED, "AircraftLoaded");

            simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.SIMSTART, "SimStart");  // pilot start Sim 
            simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.SIMSTOP, "SimStop");  // user exits the sim/gameplay
            simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.FLIGHTLOADED, "FlightLoaded");  // user flight plan file is loaded
            simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.FLIGHTSAVED, "FlightSaved");  // user save flight
            simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.PAUSED, "Paused");  // get Sim start PAUSED 
            simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.UNPAUSED, "Unpaused");  // get Sim start UNPAUSED 
            simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.PAUSE_EX1, "Pause_EX1");  // get Sim start UNPAUSED 

            simconnect.SetSystemEventState(SYSTEMEVENTS.SIMSTART, SIMCONNECT_STATE.OFF);
            simconnect.SetSystemEventState(SYSTEMEVENTS.SIMSTOP, SIMCONNECT_STATE.OFF);
            simconnect.SetSystemEventState(SYSTEMEVENTS.AIRLOADED, SIMCONNECT_STATE.OFF);
            simconnect.SetSystemEventState(SYSTEMEVENTS.FLIGHTLOADED, SIMCONNECT_STATE.OFF);
            simconnect.SetSystemEventState(SYSTEMEVENTS.FLIGHTSAVED, SIMCONNECT_STATE.OFF);
            simconnect.SetSystemEventState(SYSTEMEVENTS.PAUSED, SIMCONNECT_STATE.ON);
            simconnect.SetSystemEventState(SYSTEMEVENTS.UNPAUSED, SIMCONNECT_STATE.ON);
            simconnect.SetSystemEventState(SYSTEMEVENTS.PAUSE_EX1, SIMCONNECT_STATE.ON);

        }

        /// <summary>
        /// Reading the delegate into a local first means a subscriber removed between the check and
        /// the call cannot make it null.
        /// </summary>
        protected virtual void OnRaiseCustomEvent(FSEventArgs e)
        {
            EventHandler<FSEventArgs> handler = RaiseFSEvent;
            // If there are no subscribers, it's null.
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Only the answer to the ACPath state request is handled; its szString is the aircraft cfg
        /// path that AircraftLoaded parses.
        /// </summary>
        private void simconnect_OnRecvSysEvent(SimConnect sender, SIMCONNECT_RECV_SYSTEM_STATE recEvent)
        {
            if (recEvent.dwRequestID == (uint)DATA_REQUESTS.ACPath)
            {
                AircraftLoaded(recEvent.szString);
            }
            return;
        }

        /// <summary>
        /// Clears the aircraft info, looks for the aircraft folder and reads the type designator
        /// from aircraft.CFG or from the packaged archive, then sets isFullLoaded at the end even
        /// when every lookup failed, so payload setup can go ahead.
        /// </summary>
        private void AircraftLoaded(string? fpath)
        {
            // on every reset, get content from aircraft.cfg
            _curData.PlaneIcao = "";
            _curData.PlaneAirPath = "";
            _curData.PlaneAirData = "";
            _curData.isFullLoaded = false;
            // Replace is case-sensitive: only the exact "SimObjects\Airplanes\" and
            // "\aircraft.CFG" casings are cut, so a path with another casing leaves sname holding
            // more than the folder name.
            try
            {
                // fpath looks like: SimObjects\Airplanes\Asobo_CJ4\aircraft.CFG
                // we want the Asobo_CJ4 part 

                string sname = fpath!.Replace("SimObjects\\Airplanes\\", "").Replace("\\aircraft.CFG", "");
                // The aircraft folder is searched in the community folder and, below the sim root folder,
                // in LocalState\StreamedPackages, LocalCache\packages and Official\OneStore.
                // Every search is bound to these roots and skips reparse points.
                try
                {
                    // Roots are tried in the order they were added, and the search stops at the
                    // first root that yields a match.
                    List<string> roots = new List<string>();
                    if (!string.IsNullOrEmpty(_SimFolder) && Directory.Exists(_SimFolder)) roots.Add(_SimFolder);
                    if (!string.IsNullOrEmpty(_RootFolder))
                    {
                        string sp = Path.Combine(_RootFolder, "LocalState", "StreamedPackages");
                        if (Directory.Exists(sp)) roots.Add(sp);
                        string cp = Path.Combine(_RootFolder, "LocalCache", "packages");
                        if (Directory.Exists(cp)) roots.Add(cp);
                        string oo = Path.Combine(_RootFolder, "Official", "OneStore");
                        if (Directory.Exists(oo)) roots.Add(oo);
                    }
                    // IgnoreInaccessible skips folders that cannot be read instead of aborting the
                    // walk.
                    EnumerationOptions eo = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = FileAttributes.ReparsePoint };
                    foreach (string root in roots)
                    {
                        try
                        {
                            // sname is used as a search pattern, so every folder of that name
                            // anywhere below the root is visited; the last one whose path contains
                            // SimObjects wins.
                            foreach (string f in Directory.EnumerateDirectories(root, sname, eo))
                            {
                                if (f.Contains("SimObjects")) { _curData.PlaneAirPath = f; _curData.PlaneAirData = f + "\\aircraft.CFG"; }
                            }
                            // A root that throws partway is skipped by the empty catch, and the
                            // next root is tried.
                            if (!string.IsNullOrEmpty(_curData.PlaneAirData)) break; // found in this root
                        }
                        catch { }
                    }


                    // A found folder without a loose aircraft.CFG falls to the archive branch.
                    if (!string.IsNullOrEmpty(_curData.PlaneAirData) && System.IO.File.Exists(_curData.PlaneAirData))
                    {
                        // Prefer icao_type_designator; fall back to ui_type.
                        if (System.IO.File.Exists(_curData.PlaneAirData))
                        {
                            // The key is passed in lowercase because ValueFromAircraftCFG
                            // lowercases each line before comparing.
                            _curData.PlaneIcao = ValueFromAircraftCFG(_curData.PlaneAirData, "icao_type_designator");
                        }
                        if (string.IsNullOrEmpty(_curData.PlaneIcao))
                        {
                            _curData.PlaneIcao = ValueFromAircraftCFG(_curData.PlaneAirData, "ui_type");
                        }
                    }
                    else
                    {
                        // No loose aircraft.CFG: read content\minimal.fsarchive in the package root
                        // that holds the SimObjects folder.
                        if (!string.IsNullOrEmpty(_curData.PlaneAirPath))
                        {
                            // Example: "X\pkg\SimObjects\Airplanes\A" is cut to "X\pkg", and the
                            // archive is read from "X\pkg\content\minimal.fsarchive".
                            int cut = _curData.PlaneAirPath.IndexOf("\\SimObjects\\", StringComparison.OrdinalIgnoreCase);
                            if (cut >= 0)
                            {
                                string packageRoot = _curData.PlaneAirPath.Substring(0, cut);
                                string minimal = Path.Combine(packageRoot, "content", "minimal.fsarchive");
                                if (File.Exists(minimal))
                                    _curData.PlaneIcao = IcaoFromFsArchive(minimal);
                            }
                        }
                    }
                }
                catch { } // keep loaded-sim info, fall back below
                // When no folder was found, PlaneAirData falls back to the relative path the sim
                // sent, which GetPlaneEditor and InitPayload2 then try to read.
                if (string.IsNullOrEmpty(_curData.PlaneAirData))
                    _curData.PlaneAirData = fpath!;

                // PlaneAirPath ends as the uppercased aircraft folder name and replaces the full
                // path the search stored; "SimObjects\Airplanes\MyPlane\aircraft.CFG" gives
                // "MYPLANE".
                _curData.PlaneAirPath = fpath!.Replace("SimObjects\\Airplanes\\", "").Replace("\\aircraft.CFG", "").ToUpper();
                // A remainder that still holds a backslash keeps only its first segment, so "A\B"
                // becomes "A".
                if (_curData.PlaneAirPath.Contains("\\")) _curData.PlaneAirPath = _curData.PlaneAirPath.Split("\\")[0].ToUpper();
            }
            catch
            {
            }

            // The editor comes from the ui_createdby key of whatever file PlaneAirData now names.
            _curData.PlaneEditor = GetPlaneEditor();
            _curData.isFullLoaded = true;
            return;
        }

        /// <summary>Value after "key=" in an aircraft.CFG, quotes stripped. "" when the line is absent/unreadable.</summary>
        private string ValueFromAircraftCFG(string? filepath, string key)
        {
            string val = "";
            if (String.IsNullOrEmpty(filepath)) return val;
            try
            {
                System.Collections.Generic.IEnumerable<string> cfglines = System.IO.File.ReadAllLines(filepath);
                foreach (string l in cfglines)
                {
                    if (l.ToLower().StartsWith(key))
                    {
                        // ui_type keeps only the first word of its value; every other key returns
                        // the whole value with all spaces and quotes removed, so
                        // icao_type_designator = "A1 B" yields "A1B".
                        if (key == "ui_type")
                        {
                            // The first word of the value, quotes stripped, not of the line,
                            // whose first word is the key itself.
                            string[] x = l.Substring(l.IndexOf('=') + 1).Replace("\"", "").Trim().Split(' ');
                            // Example: ui_type = "Jet 200" leaves "Jet 200" once the equals sign
                            // and quotes are dropped, and x[0] is "Jet".
                            if (x.Length > 0)
                            {
                                val = x[0].Trim();
                            }
                            break;
                        }
                        else
                            val = l.Replace(" ", "").Replace(key + "=", "").Replace("\"", "").TrimStart().TrimEnd();
                        break;
                    }
                }
            }
            catch { }
            return val;
        }

        /// <summary>
        /// Reads `minimal.fsarchive` of a packaged aircraft.
        /// Looks for `AIRCRAFT.ICAO_TYPE_DESIGNATOR` and falls back to `AIRCRAFT.ATC_MODEL`.
        /// Returns "" on any read/parse failure.
        /// </summary>
        private string IcaoFromFsArchive(string? filepath)
        {
            try
            {
                string txt = System.IO.File.ReadAllText(filepath!);
                // The pattern needs at least one character between the quotes, so an empty
                // designator does not match and the ATC model is tried instead; only the first
                // occurrence counts.
                var m = Regex.Match(txt, "\"AIRCRAFT\\.ICAO_TYPE_DESIGNATOR\"\\s*:\\s*\"([^\"]+)\"");
                if (m.Success) return m.Groups[1].Value;
                m = Regex.Match(txt, "\"AIRCRAFT\\.ATC_MODEL\"\\s*:\\s*\"([^\"]+)\"");
                if (m.Success) return m.Groups[1].Value;
            }
            catch { }
            return "";
        }

        // catch notification event
        private void simconnect_OnRecvEvent(SimConnect sender, SIMCONNECT_RECV_EVENT recEvent)
        {
            // Ids that match no case below are ignored.
            switch ((SYSTEMEVENTS)recEvent.uEventID)
            {
                // start
                case SYSTEMEVENTS.AIRLOADED:
                    RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.AircraftLoaded, ""));
                    break;

                case SYSTEMEVENTS.PAUSED:
                    RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Paused, "standard"));
                    break;

                case SYSTEMEVENTS.UNPAUSED:
                    RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Unpaused, ""));
                    break;

                case SYSTEMEVENTS.PAUSE_EX1:
                    // Flags 0 raise Unpaused, and a set 0x4 bit raises PausedActive; otherwise any
                    // set bit other than 0x8 raises Paused, so a value of exactly 0x8 raises
                    // nothing.
                    uint dwFlags = recEvent.dwData;
                    if (dwFlags == 0x00)
                    {
                        RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Unpaused, ""));
                    }
                    else if ((dwFlags & 0x00000004) != 0)
                        RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.PausedActive, "active"));  // UI
                    else if ((dwFlags & 0xFFFFFFF7) > 0)
                        RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Paused, "standard"));  // Pause for everyone
                    break;

                case SYSTEMEVENTS.SIMSTART:
                case SYSTEMEVENTS.SIMSTOP:
                case SYSTEMEVENTS.FLIGHTLOADED:
                case SYSTEMEVENTS.FLIGHTSAVED:
                    // just a reminder that we have intercepted an event
                    break;

            }
        }

        /// <summary>
        /// Shows text in the sim for the given seconds, cut to the first 128 characters; Info is
        /// blue, Success green, Warning yellow, Error red and any other type black, and nothing is
        /// shown when not connected.
        /// </summary>
        public void WriteMessage(string message, MessageTypeEnum type = MessageTypeEnum.Info, short seconds = 5)
        {
            try
            {
                message = message.Substring(0, Math.Min(message.Length, 128));
                SIMCONNECT_TEXT_TYPE xtype = SIMCONNECT_TEXT_TYPE.PRINT_BLACK;
                switch (type)
                {
                    case MessageTypeEnum.Info:
                        xtype = SIMCONNECT_TEXT_TYPE.PRINT_BLUE;
                        break;
                    case MessageTypeEnum.Success:
                        xtype = SIMCONNECT_TEXT_TYPE.PRINT_GREEN;
                        break;
                    case MessageTypeEnum.Warning:
                        xtype = SIMCONNECT_TEXT_TYPE.PRINT_YELLOW;
                        break;
                    case MessageTypeEnum.Error:
                        xtype = SIMCONNECT_TEXT_TYPE.PRINT_RED;
                        break;

                }
                if (simconnect != null)
                    simconnect.Text(xtype, seconds, DEFINITION.Text, message);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hands the live connection to MobiFlight once the sim confirms the open.
        /// </summary>
        private void simconnect_OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
        {
            _mobiFlight.OnConnected(sender);
        }

        /// <summary>
        /// Raises SimStopped with "quit", then releases the connection.
        /// </summary>
        private void simconnect_OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
        {
            RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.SimStopped, "quit"));
            Disconnect();
        }

        /// <summary>
        /// Exception messages that SimConnect sends for earlier requests are ignored here.
        /// </summary>
        private void simconnect_OnRecvException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
        {
        }

        /// <summary>
        /// Every client-data reply is passed to MobiFlight unfiltered.
        /// </summary>
        private void simconnect_OnRecvClientData(SimConnect sender, SIMCONNECT_RECV_CLIENT_DATA data)
        {
            _mobiFlight.HandleClientData(data);
        }

        /// <summary>
        /// Sends year, day of year, hour and minute as four separate events; day 45 at 14:30 sends
        /// 45, 14 and 30 after the year. Seconds are not set, and it throws when not connected.
        /// </summary>
        public void WriteDateAndTime(DateTime utc)
        {
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, TEvents.ZULU_YEAR_SET, (uint)utc.Year, NOTIF_GROUP.ZULU_YEAR_SET, SIMCONNECT_EVENT_FLAG.DEFAULT);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, TEvents.ZULU_DAY_SET, (uint)utc.DayOfYear, NOTIF_GROUP.ZULU_DAY_SET, SIMCONNECT_EVENT_FLAG.DEFAULT);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, TEvents.ZULU_HOURS_SET, (uint)utc.Hour, NOTIF_GROUP.ZULU_HOURS_SET, SIMCONNECT_EVENT_FLAG.DEFAULT);
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, TEvents.ZULU_MINUTES_SET, (uint)utc.Minute, NOTIF_GROUP.ZULU_MINUTES_SET, SIMCONNECT_EVENT_FLAG.DEFAULT);


        }

        /// <summary>
        /// Registers one weight definition per station, capped at 20, without clearing earlier
        /// ones, sizes the weight and name arrays, and lets SimData fill in stations and tanks;
        /// InitPayload2 is the variant that clears definitions and reads the aircraft config.
        /// </summary>
        private void InitPayload(int ns)
        {
            ns = Math.Min(ns, 20);
            for (int i = 0; i < ns; i++)
            {
                simconnect.AddToDataDefinition(DEFINITIONS.PayloadWeight + i,
                                               "PAYLOAD STATION WEIGHT:" + (i + 1).ToString(),
                                                   "pounds",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0.0f,
                                                   SimConnect.SIMCONNECT_UNUSED);
                simconnect.RegisterDataDefineStruct<double>(DEFINITIONS.PayloadWeight + i);
            }
            _curData.PayloadWeights = new double[ns];
            _curData.PayloadNames = new string[ns];
            _curData.GetStations2020();
            _curData.GetTanks2020();
        }

        /// <summary>
        /// Replies to the periodic requests go out unchanged through ReceiveData and the
        /// DataReceived event.
        /// </summary>
        private void simconnect_OnRecvSimobjectData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA recEvent)
        {
            ReceiveData((DATA_REQUESTS)recEvent.dwRequestID, recEvent);

            return;
        }
        /// <summary>
        /// Handles the by-type replies to the timer's requests: each request id picks the _curData
        /// member that the first element of dwData replaces.
        /// </summary>
        private void simconnect_OnRecvSimobjectDataBytype(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
        {
            // simVars and planeData keep the values from before this message for the change checks
            // below.
            StSim simVars = _curData.Sim;
            StPlane planeData = _curData.Plane;
            switch ((DATA_REQUESTS)data.dwRequestID)
            {
                case DATA_REQUESTS.Sim:   // simstruct
                    _curData.Sim = (StSim)data.dwData[0];
                    // detect aircraft switch
                    if (_curData.Sim.PlaneName != simVars.PlaneName)
                    {
                        // The new aircraft's config is known once the system state answers:
                        // AircraftLoaded then reads its editor and sets isFullLoaded again.
                        _curData.isFullLoaded = false;
                        simconnect.RequestSystemState(DATA_REQUESTS.ACPath, "AircraftLoaded");
                        _curData.AircraftName2 = _curData.Sim.PlaneName;
                        // isFirstData is set again so the payload stations are rebuilt once
                        // isFullLoaded turns true.
                        isFirstData = true;

                        // Signal new Aircraft
                        RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.PlaneChanged, _curData.Sim.PlaneName));
                    }

                    /// Refresh Payload values, from the loaded aircraft's config
                    if (isFirstData && _curData.isFullLoaded && _curData.Sim.PayloadStationCount != 0)
                    {
                        // Needs all three: a pending rebuild, the aircraft config located, and a
                        // nonzero station count; until then the check repeats on each Sim reply.
                        InitPayload2(_curData.Sim.PayloadStationCount);
                        isFirstData = false;
                    }

                    // A crash or a slew start disconnects before raising its event, and break
                    // skips the later checks; a rate change also ends the case after raising
                    // SimulationRate.
                    if (_curData.Sim.CrashFlag != simVars.CrashFlag)
                    {
                        if (_curData.Sim.CrashFlag != 0)
                        {
                            Disconnect();
                            RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Crashed, _curData.Sim.CrashFlag));
                            break;
                        }
                    }

                    if (_curData.Sim.isSlewActive != simVars.isSlewActive)
                    {
                        if (_curData.Sim.isSlewActive)
                        {
                            Disconnect();
                            RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Slew, _curData.Sim.isSlewActive));
                            break;
                        }
                    }

                    if (_curData.Sim.SimulationRate != simVars.SimulationRate)
                    {
                        RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.SimulationRate, _curData.Sim.SimulationRate));
                        break;
                    }

                    break;

                case DATA_REQUESTS.Plane:  // planestruct
                    _curData.Plane = (StPlane)data.dwData[0];
                    // Scales by 60, so 12.5 becomes 750.
                    _curData.Plane.Vs = _curData.Plane.Vs2020 * 60;
                    // Any nonzero brake value counts as set.
                    if (_curData.Plane.ParkingBrake2020 == 0)
                        _curData.Plane.ParkingBrake = false;
                    else
                        _curData.Plane.ParkingBrake = true;

                    break;

                case DATA_REQUESTS.AutoPilot:  // autopilot
                    _curData.AutoPilot = (StAutoPilot)data.dwData[0];
                    break;

                case DATA_REQUESTS.NavCom:  // ILS stuff
                    _curData.NavCom = (StNavCom)data.dwData[0];
                    // Reads the hex digits back as decimal, so 0x1200 (4608) becomes 1200.
                    _curData.NavCom.Transponder = uint.Parse(_curData.NavCom.Transponder.ToString("X"));
                    break;

                default:
                    // Ids from PayloadWeight upward are station weights: PayloadWeight + 3 writes
                    // PayloadWeights[3] and the station numbered 3.
                    if (data.dwRequestID >= (uint)DATA_REQUESTS.PayloadWeight)
                    {
                        uint index = data.dwRequestID - (uint)DATA_REQUESTS.PayloadWeight;
                        _curData.PayloadWeights[index] = (double)data.dwData[0];
                        _curData.Payloads.Where(x => x.Number == index).FirstOrDefault().Value = (double)data.dwData[0];
                    }
                    break;
            }
        }

        /// <summary>
        /// Called from the Sim handler once per aircraft. Caps stations at 20, recreates each
        /// weight definition and rebuilds Payloads with numbers 0 to n-1, then names and classifies
        /// the stations from flight_model.cfg beside PlaneAirData.
        /// </summary>
        private void InitPayload2(int ns)
        {
            // read weights; a new aircraft replaces the stations and definitions of the last one
            ns = Math.Min(ns, 20);
            _curData.Payloads = new List<Cpayload>();
            for (int i = 0; i < ns; i++)
            {
                simconnect.ClearDataDefinition(DEFINITIONS.PayloadWeight + i);
                simconnect.AddToDataDefinition(DEFINITIONS.PayloadWeight + i,
                                               "PAYLOAD STATION WEIGHT:" + (i + 1).ToString(),
                                                   "pounds",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0.0f,
                                                   SimConnect.SIMCONNECT_UNUSED);
                simconnect.RegisterDataDefineStruct<double>(DEFINITIONS.PayloadWeight + i);

                //20200528 build payload empty...
                _curData.Payloads.Add(new Cpayload { Number = i });

            }
            _curData.PayloadWeights = new double[ns];
            _curData.PayloadNames = new string[ns];

            // build according aircraft.cfg

            if (System.IO.File.Exists(_curData.PlaneAirData))
            {
                // The whole path is lowercased before the file name is swapped, so
                // "...\Plane\aircraft.CFG" becomes "...\plane\flight_model.cfg", which Windows
                // still resolves since its paths ignore case.
                List<AircraftCfgData> all = AircraftCfg.FromFile(_curData.PlaneAirData.ToLower().Replace("aircraft.cfg", "flight_model.cfg"));
                int cnt = 0;
                // Non-empty station names go to stations 0, 1, 2 in file order, lowercased and
                // with spaces removed; cnt counts only the non-empty ones.
                foreach (AircraftCfgData data in all.Where(x => x.Key.StartsWith("station_name")))
                {
                    if (!String.IsNullOrEmpty(data.Value))
                    {
                        _curData.Payloads.Where(x => x.Number == cnt).FirstOrDefault().Name = data.Value.ToLower().Replace(" ", "");
                        _curData.PayloadNames[cnt] = data.Value.ToLower().Replace(" ", "");
                        cnt++;
                    }
                }

                // cnt restarts here, so PayloadNames is rewritten in station_load order, not by
                // each key's index.
                cnt = 0;
                foreach (AircraftCfgData data in all.Where(x => x.Key.StartsWith("station_load")))
                {
                    // The station index follows the dot, so "station_load.3" gives 3; an index
                    // above the created count finds no item and is skipped.
                    int index = int.Parse(data.Key.Split('.')[1]);
                    string[] vals = data.Value.Split(',');

                    // Without a station_name, the name is the second-to-last comma field: "170, 2,
                    // 0, 0, TT:MENU.PAYLOAD.PILOT, 1" gives "pilot"; the prefix is removed before
                    // lowercasing, so only the uppercase prefix is cut.
                    Cpayload item = _curData.Payloads.Where(x => x.Number == index).FirstOrDefault();
                    if (item != null)
                    {
                        if (String.IsNullOrEmpty(item.Name))
                            item.Name = vals[vals.Length - 2].Replace(" ", "").Replace("TT:MENU.PAYLOAD.", "").ToLower();

                        // Matched as substrings in this order: crew words first, then cabin words,
                        // else cargo; "copilot" is crew through "ilot", "firstclass" is pax and
                        // "baggage" is cargo.
                        if (item.Name.Contains("ilot") || item.Name.Contains("officer") || item.Name.Contains("crew")
                            || item.Name.Contains("flighteng") || item.Name.Contains("navigator") || item.Name.Contains("captain"))
                        {
                            item.Class = "crew";
                        }
                        else if (item.Name.Contains("pax") || item.Name.Contains("pass") || item.Name.Contains("row")
                            || item.Name.Contains("class") || item.Name.Contains("zone"))
                        {
                            item.Class = "pax";
                        }
                        else
                        {
                            item.Class = "cargo";
                        }

                        // The first field is the initial weight; a value that does not parse
                        // leaves 0.
                        double d = 0;
                        double.TryParse(vals[0], out d);
                        item.InitialValue = d;

                        _curData.PayloadNames[cnt++] = item.Name;
                    }


                    // ligne xC>payload.00 =               0, 00, 0, 0, TT:MENU.PAYLOAD.EVACOUT_0, 0, 0, 0,    ; NAME_OFFSET, PILOT, 0, 0, POSITION, 0, 0, 0,
                    // ligne xC>station_load.0 =           0.0, 27092, 0, 0, TT:MENU.PAYLOAD.EVACOUT_0, 0, 0, 0,    ; LBS, NAME_OFFSET, PILOT, 0, 0, POSITION, 0, 0, 0,
                    // ligne xC>payload_location.00 =      4.02, 0.00, -3.29,      ; POSITION x, y ,z    

                }
            }

            // GetTanks runs even when no config file was found.
            _curData.GetTanks();

            // prepare the set weight struct that SetPayload writes
            SetupSetPayloadStruct(ns);
        }

        // setpayload
        private void SetupSetPayloadStruct(int ns)
        {
            simconnect.ClearDataDefinition(DEFINITIONS.SetPayload);
            for (int i = 0; i < ns; i++)
            {
                int s = i + 1;
                simconnect.AddToDataDefinition(DEFINITIONS.SetPayload,
                                               "PAYLOAD STATION WEIGHT:" + s.ToString(),
                                                   "pounds",
                                                   SIMCONNECT_DATATYPE.INT32, 0.0f,
                                                   SimConnect.SIMCONNECT_UNUSED);
            }

            simconnect.RegisterDataDefineStruct<FSSetPayloadStruct>(DEFINITIONS.SetPayload);
        }

        /// <summary>
        /// Set payload weight of designed station
        /// </summary>
        /// <param name="stationname">stationname (eg PAX1)</param>
        /// <param name="weight">new weight in lb</param>
        /// <returns></returns>
        public string SetPayload(string stationname, double weight)
        {
            // Checks that payload plus current fuel stays within max gross weight: with 10000 max,
            // 3000 fuel and a new payload sum of 7500, reste is -500, and "KO:Poids maxi.atteint"
            // comes back with nothing sent.
            string ret = "KO";
            try
            {
                FSSetPayloadStruct p = new FSSetPayloadStruct();
                // Weights are sent truncated to whole numbers, so 170.9 becomes 170, while Current
                // keeps the exact value.
                p.Payloads = new int[Current.PayloadWeights.Length];
                double sweight = 0;
                for (int i = 0; i < Current.PayloadWeights.Length; i++)
                {
                    if (i > 19) break;
                    // Every station whose name equals stationname takes the new weight, so
                    // stations sharing a name all change.
                    if (Current.PayloadNames[i] != stationname)
                    {
                        sweight += Current.PayloadWeights[i];
                        p.Payloads[i] = (int)Current.PayloadWeights[i];
                    }
                    else
                    {
                        sweight += weight;
                        p.Payloads[i] = (int)weight;
                    }
                }

                double reste = (Current.Sim.MaxGrossWeight - Current.Sim.FuelTotalQuantityWeight) - sweight;
                if (reste < 0)
                    return "KO:Poids maxi.atteint";

                simconnect.SetDataOnSimObject(DEFINITIONS.SetPayload, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, p);
                // The cached weights are updated only after the write went out; any exception
                // leaves "KO".
                for (int i = 0; i < p.Payloads.Length && i < 20; i++)
                    if (Current.PayloadNames[i] == stationname) Current.PayloadWeights[i] = weight;
                ret = "OK";
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Runs each second on a timer thread; the replies arrive later through
        /// ReceiveSimConnectMessage.
        /// </summary>
        private void timer1_Tick(object sender, ElapsedEventArgs e)
        {
            // Get info on Simulator itself
            simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.Sim, DEFINITIONS.Sim, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);

            // Get info about your own plane
            simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.Plane, DEFINITIONS.Plane, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);

            // Autopilot and Nav1 Radio
            simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.AutoPilot, DEFINITIONS.AutoPilot, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
            simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.NavCom, DEFINITIONS.NavCom, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);

            // Only Once after flightLoaded
            if (!isFirstData)
            {
                // Only after payload setup, for up to 20 stations: each station still at 0 is
                // asked for again every tick until a nonzero weight arrives.
                for (int i = 0; i < _curData.Sim.PayloadStationCount; i++)
                {
                    if (i > 19) break;
                    // récupère que si on n'a pas de valeur, sinon personne ne peut les modifier
                    if (_curData.PayloadWeights[i] == 0)
                        simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.PayloadWeight + i, DEFINITIONS.PayloadWeight + i, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
                }
            }
        }

        /// <summary>
        /// defid must be a one-field double definition such as the velocity or rotation ones; false
        /// means the call threw.
        /// </summary>
        public bool SetData(Enum defid, double dvalue)
        {
            bool ret = false;
            try
            {
                simconnect.SetDataOnSimObject(defid, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, dvalue);
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Value of the first key starting with ui_createdby, trimmed; "" when the file cannot be
        /// read or has no such key.
        /// </summary>
        public string GetPlaneEditor()
        {
            string ret = "";
            try
            {
                List<AircraftCfgData> all = AircraftCfg.FromFile(_curData.PlaneAirData);
                AircraftCfgData d = all.Where(x => x.Key.StartsWith("ui_createdby")).FirstOrDefault();
                if (d != null)
                {
                    ret = d.Value.Trim();
                }
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Variant that writes the whole PayloadWeights array through DEFINITIONS.Payloads.
        /// </summary>
        public string SetPayload2(string stationname, double weight)
        {
            string ret = "KO";
            try
            {
                double sweight = 0;
                for (int i = 0; i < Current.PayloadWeights.Length; i++)
                {
                    if (i > 19) break;
                    if (Current.PayloadNames[i] != stationname)
                    {
                        sweight += Current.PayloadWeights[i];
                    }
                    else
                    {
                        sweight += weight;
                    }
                }

                // This check leaves fuel out: the new payload sum, which already includes the new
                // weight, must not pass max gross weight. A refused request changes nothing.
                double reste = Current.Sim.MaxGrossWeight - sweight;
                if (reste < 0)
                    return "KO:Poids maxi.atteint";
                // Here the cached weight changes before the write, so a throw from
                // SetDataOnSimObject leaves the new weight in Current while "KO" is returned.
                for (int i = 0; i < Current.PayloadWeights.Length && i < 20; i++)
                    if (Current.PayloadNames[i] == stationname) Current.PayloadWeights[i] = weight;

                simconnect.SetDataOnSimObject(DEFINITIONS.Payloads, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, Current.PayloadWeights);
                ret = "OK";
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// A thrown error comes back as "KO:" plus its message.
        /// </summary>
        public string SetFuel(double volume)
        {
            string ret = "KO";
            try
            {
                // Every tank gets the same level: the volume in gallons over the total capacity.
                object level = volume / Current.FuelCapacity();
                // The array holds eleven boxed copies of one level, so 300 over a capacity of 600
                // gives 0.5 for each, and the count has to match the fields added to SetFuel in
                // initDataRequest.
                simconnect.SetDataOnSimObject(DEFINITION.SetFuel, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, Enumerable.Repeat(level, 11).ToArray());
                ret = "OK";
            }
            catch (Exception ex)
            {
                ret = "KO:" + ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// Sends simevent with data 0 under the given group, flagged so the group id is read as a
        /// priority.
        /// </summary>
        public void TransmitEvent(Enum group, Enum simevent)
        {
            simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, simevent, 0, group, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
        }

        /// <summary>
        /// False when the call threw.
        /// </summary>
        public bool LoadWeatherTheme(string theme)
        {
            bool ret = false;
            try
            {
                simconnect.WeatherSetModeTheme(theme);
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Slow Down simulator rate
        /// </summary>
        /// <param name="isMinus">TRUE = Slow down rate, FALSE = increase rate</param>
        /// <returns></returns>
        public bool SetSimulationRate(bool isMinus)
        {
            bool ret = false;
            try
            {
                // The FRAME system event is switched off around the transmit and on again
                // afterwards; the rate event carries data 1.
                simconnect.SetSystemEventState(SYSTEMEVENTS.FRAME, SIMCONNECT_STATE.OFF);
                if (isMinus)
                    simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                            EVENTS.SIM_RATE_DECR, 1, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.DEFAULT);
                else
                    simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                            EVENTS.SIM_RATE_INCR, 1, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.DEFAULT);
                simconnect.SetSystemEventState(SYSTEMEVENTS.FRAME, SIMCONNECT_STATE.ON);

                ret = true;
            }
            catch
            {

            }
            return ret;
        }

        public bool SetSimulationRateNormal()
        {
            bool ret = false;
            int cnt = 0;
            try
            {
                simconnect.SetSystemEventState(SYSTEMEVENTS.FRAME, SIMCONNECT_STATE.OFF);
                // Counts the halvings from the current rate down to 1, so 16 gives 4 decrements
                // and 2 gives 1; any other rate, 1 included, sends none.
                if (_curData.Sim.SimulationRate == 64) cnt = 6;
                else
                    if (_curData.Sim.SimulationRate == 32) cnt = 5;
                else
                    if (_curData.Sim.SimulationRate == 16) cnt = 4;
                else
                    if (_curData.Sim.SimulationRate == 8) cnt = 3;
                else
                    if (_curData.Sim.SimulationRate == 4) cnt = 2;
                else
                    if (_curData.Sim.SimulationRate == 2) cnt = 1;
                for (int i = 0; i < cnt; i++)
                {
                    simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SIM_RATE_DECR, 1, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.DEFAULT);
                }
                simconnect.SetSystemEventState(SYSTEMEVENTS.FRAME, SIMCONNECT_STATE.ON);

                ret = true;
            }
            catch (Exception)
            {

            }
            return ret;
        }

        public void SetPause(bool isPause)
        {
            try
            {
                if (isPause)
                {
                    // PAUSE carries 1 and UNPAUSE 0; both are sent with the group-as-priority
                    // flag.
                    simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.PAUSE, 1, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                }
                else
                {
                    simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.UNPAUSE, 0, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
                }

            }
            catch (Exception)
            {
            }
        }

        private void simconnect_OnRecvAssignedObjectId(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data)
        {
            // AISpawn answers come from SpawnObject and set both AiID and LastAIaircraftId.
            if (data.dwRequestID == (uint)DATA_REQUESTS.AISpawn)
            {
                AiID = data.dwObjectID;
                LastAIaircraftId = AiID;
                return;
            }
            // Request ids at or above FSTrafficSpawn are traffic spawns. The caller matches
            // the returned object id to its spawn through RequestId.
            if (data.dwRequestID >= (uint)DATA_REQUESTS.FSTrafficSpawn)
            {
                try
                {
                    // Exceptions from subscribers are swallowed, so a throwing handler does not
                    // escape this callback.
                    TrafficObjectAssigned?.Invoke(this, new TrafficObjectAssignedArgs
                    {
                        RequestId  = data.dwRequestID,
                        ObjectId   = data.dwObjectID
                    });
                }
                catch (Exception) { }
            }
            return;
        }

        // Raised when an AICreateNonATCAircraft request resolves to a real object id.
        public event EventHandler<TrafficObjectAssignedArgs> TrafficObjectAssigned;

        /// <summary>
        /// Static, so DespawnLastObject on every instance shares one lock.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Object id of the latest simulated object from SpawnObject, kept equal to
        /// LastAIaircraftId.
        /// </summary>
        public uint AiID;

        /// <summary>
        /// Appends to a file named scLog_ plus a yyMMdd stamp in the process's current directory;
        /// each entry holds a timestamp, the function label, the message and the stack trace.
        /// </summary>
        private void ErrorLog(string function, Exception ex)
        {
            string name = $"scLog_{DateTime.Now.ToString("yyMMdd")}.txt";
            string text = $"{DateTime.Now.ToString("dd/MM/yy HH:mm:ss")}\t{function}\t{ex.Message}\r\n{ex.StackTrace}\r\n";
            System.IO.File.AppendAllText(name, text);
        }

        /// <summary>
        /// AICreateNonATCAircraft: creates a non-ATC AI aircraft of the given title and tail number
        /// at the given position.
        /// </summary>
        public bool SpawnTrafficAircraft(string title, string tailNumber,
                                         double lat, double lon, double altFt,
                                         double pitch, double bank, double headingDeg,
                                         double gsKts, bool onGround, uint reqId)
        {
            try
            {
                // Airspeed is truncated and floored at 0, so 145.7 knots gives 145 and -3 gives 0.
                SIMCONNECT_DATA_INITPOSITION pos = new SIMCONNECT_DATA_INITPOSITION
                {
                    Latitude  = lat,
                    Longitude = lon,
                    Altitude  = altFt,
                    Pitch     = pitch,
                    Bank      = bank,
                    Heading   = headingDeg,
                    OnGround  = (uint)(onGround ? 1 : 0),
                    Airspeed  = (uint)Math.Max(0, gsKts)
                };
                // reqId is passed through as the request id; it has to be at or above
                // FSTrafficSpawn for the assigned object id to surface through
                // TrafficObjectAssigned.
                simconnect.AICreateNonATCAircraft(title, tailNumber, pos, (DATA_REQUESTS)reqId);
                return true;
            }
            catch (Exception ex)
            {
                // Logs with title and tail number in the label, then reports false.
                ErrorLog($"FS2020/SpawnTraffic [{title}|{tailNumber}]", ex);
                return false;
            }
        }

        /// <summary>
        /// SetDataOnSimObject on a previously-spawned non-ATC AI aircraft, using the
        /// DEFINITIONS.TrafficPosition definition (see TrafficInjectionData).
        /// </summary>
        public bool MoveTrafficAircraft(uint objectId, TrafficInjectionData data)
        {
            try
            {
                // objectId must be the id that TrafficObjectAssigned reported; the struct's eleven
                // fields follow the TrafficPosition order.
                simconnect.SetDataOnSimObject(DEFINITIONS.TrafficPosition, objectId,
                                              SIMCONNECT_DATA_SET_FLAG.DEFAULT, data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Failures are ignored, and there is no result to check.
        /// </summary>
        public void UpdateTrafficAircraftVelocity(uint objectId, TrafficVelocityData vel)
        {
            try
            {
                simconnect.SetDataOnSimObject(DEFINITIONS.TrafficVelocityData, objectId,
                                              SIMCONNECT_DATA_SET_FLAG.DEFAULT, vel);
            }
            catch (Exception) { }
        }

        public void RemoveTrafficAircraft(uint objectId)
        {
            try
            {
                // The removal request uses the AI_DESPAWN id; errors are ignored.
                simconnect.AIRemoveObject(objectId, DATA_REQUESTS.AI_DESPAWN);
            }
            catch (Exception) { }
        }

        /// <summary>Spawn a simulated object</summary>
        public bool SpawnObject(Object2Spawn obj)
        {
            try
            {
                // Every field is assigned so the struct local counts as definitely assigned before
                // it is passed.
                SIMCONNECT_DATA_INITPOSITION init;
                init.Altitude  = obj.Altitude;
                init.Latitude  = obj.Latitude;
                init.Longitude = obj.Longitude;
                init.Pitch     = obj.Pitch;
                init.Bank      = obj.Bank;
                init.Heading   = obj.Heading;
                init.OnGround  = obj.OnGround;
                init.Airspeed  = obj.Airspeed;
                // Uses the shared AISpawn request id, so only the id of the most recent spawn is
                // kept for DespawnLastObject.
                simconnect.AICreateSimulatedObject(obj.Title, init, DATA_REQUESTS.AISpawn);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// With no spawned object, id 0, it reports true without doing anything.
        /// </summary>
        public bool DespawnLastObject()
        {
            bool ret = false;
            try
            {
                if (LastAIaircraftId > 0)
                {
                    lock (lockObj)
                    {
                        simconnect.AIRemoveObject(LastAIaircraftId, DATA_REQUESTS.AI_DESPAWN);
                        ret = true;
                    }
                }
                else
                {
                    ret = true;
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// The list fills one WAYPOINT-typed field, so it is boxed into an object array for
        /// SetDataOnSimObject; an empty list sends no points, and the result is true in every case,
        /// null and failures included.
        /// </summary>
        public bool SetSOWaypoints(uint objectid, List<SpawnObjectWaypoint> wpts)
        {
            try
            {
                if (wpts != null)
                {
                    // the last waypoint gets 0x500004 flags (wrap to first), all others 0x100004;
                    // the list replaces the one a previous call defined
                    simconnect.ClearDataDefinition(DEFINITIONS.SpawnWaypoints);
                    simconnect.AddToDataDefinition(DEFINITIONS.SpawnWaypoints, "AI WAYPOINT LIST", "number", SIMCONNECT_DATATYPE.WAYPOINT, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                    SIMCONNECT_DATA_WAYPOINT[] wayPoints = new SIMCONNECT_DATA_WAYPOINT[wpts.Count];

                    for (int i = 0; i < wpts.Count; i++)
                    {
                        if (i == wpts.Count - 1)
                        {
                            wayPoints[i].Flags = 0x500004;
                        }
                        else
                        {
                            wayPoints[i].Flags = 0x100004;
                        }
                        wayPoints[i].Altitude = wpts[i].Altitude;
                        wayPoints[i].Latitude = wpts[i].Latitude;
                        wayPoints[i].Longitude = wpts[i].Longitude;
                        wayPoints[i].ktsSpeed = (uint)wpts[i].KtsSpeed;
                    }
                    object[] wpts2 = new object[wayPoints.Length];
                    wayPoints.CopyTo(wpts2, 0);

                    simconnect.SetDataOnSimObject(DEFINITIONS.SpawnWaypoints, objectid, SIMCONNECT_DATA_SET_FLAG.DEFAULT, wpts2);
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        public bool LoadFlightPlan(string fpath)
        {
            bool ret = false;
            try
            {
                // False when loading the plan threw.
                simconnect.FlightPlanLoad(fpath);
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Moves the user aircraft through PositionData: pitch is fixed at -0.0 and bank at -1,
        /// heading comes from Course and speed from Speed.
        /// </summary>
        public bool MovePlane(GeoCoordinate wp)
        {
            bool ret = false;
            try
            {
                PositionData posdata = new PositionData();
                posdata.Altitude = wp.Altitude;
                posdata.Latitude = wp.Latitude;
                posdata.Longitude = wp.Longitude;
                posdata.Pitch = -0.0;
                posdata.Bank = -1;
                posdata.Heading = wp.Course;
                posdata.Speed = wp.Speed;

                simconnect.SetDataOnSimObject(DEFINITIONS.PositionData, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, posdata);
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        public void SetMetar(string metar)
        {
            try
            {
                // Errors are swallowed, so nothing reports whether the METAR was accepted.
                simconnect.WeatherSetObservation(5, metar);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Raised for each periodic reply that ReceiveData wraps.
        /// </summary>
        public event EventHandler<FSDataReceived> DataReceived;

        /// <summary>Transmit event to Simulator</summary>
        /// <param name="newEvent"></param>
        /// <param name="data"></param>
        public void PTransmitEvent(TEvents newEvent, uint data)
        {
            try
            {
                // newEvent must already be mapped, as the ground-service events are in
                // initDataRequest.
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, newEvent, data, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Write to output DEFINITION
        /// </summary>
        /// <param name="definition"></param>
        /// <param name="data"></param>
        public void PSetData(DEFINITION definition, object data)
        {
            try
            {
                // data must match the fields registered for definition, such as one int for
                // PushbackWait or one double for VelocityX.
                simconnect.SetDataOnSimObject(definition, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, data);

            }
            catch
            {
            }
        }

        // Definition ids registered on demand for WriteSimVar, by variable name.
        private readonly Dictionary<string, int> _writeDefIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        // Above the DEFINITIONS traffic ids (1000 to 1002), which share SimConnect's id space.
        private int _nextWriteDefId = 1100;

        /// <summary>
        /// The unit given on the first write of a name is kept for later writes of that name, since
        /// the definition is added only once.
        /// </summary>
        public void WriteSimVar(string simVarName, string unit, double value)
        {
            if (simconnect == null) return;
            try
            {
                int defId;
                if (!_writeDefIds.TryGetValue(simVarName, out defId))
                {
                    // A definition id is taken from 1100 upward the first time a variable name is
                    // seen, and names are compared case-insensitively. Later writes reuse it, so
                    // each name is registered only once per connection.
                    defId = _nextWriteDefId++;
                    // Example: "LIGHT NAV" first gets 1100, "light nav" then reuses it, and the
                    // next new name gets 1101; Connect clears the names but not the counter, so
                    // ids keep rising after a reconnect.
                    simconnect.AddToDataDefinition((DEFINITION)defId, simVarName, unit,
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0.0f, SimConnect.SIMCONNECT_UNUSED);
                    simconnect.RegisterDataDefineStruct<DoubleData>((DEFINITION)defId);
                    _writeDefIds[simVarName] = defId;
                }
                simconnect.SetDataOnSimObject((DEFINITION)defId, SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                              SIMCONNECT_DATA_SET_FLAG.DEFAULT, new DoubleData { Value = value });
            }
            catch { }
        }

        #region virtual function
        protected virtual void OnDataReceived(FSDataReceived e)
        {
            DataReceived?.Invoke(this, e);
        }
        /// <summary>
        /// Process incoming data from the Simulator
        /// </summary>
        /// <param name="request"></param>
        /// <param name="data"></param>
        public void ReceiveData(DATA_REQUESTS request, object data)
        {
            // Hands the raw reply object to DataReceived subscribers without decoding it.
            FSDataReceived incoming = new FSDataReceived(request, data);
            OnDataReceived(incoming);
        }
        #endregion

        #region IBaseSimConnectWrapper Members

        public void SetStandardPause(bool isPaused)
        {
            try
            {
                // PAGE_SET-style toggle: 1 pauses and 0 resumes through PAUSE_SET.
                uint iPause = isPaused ? (uint)1 : (uint)0;
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                        EVENTS.PAUSE_SET, iPause, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            catch (Exception)
            {

            }
        }

        public void SetActivePause(bool isPaused)
        {
            try
            {
                // Same as SetStandardPause but through PAUSE_EX1_SET, the pause whose state comes
                // back as PAUSE_EX1 flags.
                uint iPause = isPaused ? (uint)1 : (uint)0;
                simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER,
                                        EVENTS.PAUSE_EX1_SET, iPause, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region Not used by this wrapper
        /// <summary>
        /// No-op for this simulator, as is the flap failure writer below.
        /// </summary>
        public void WriteXPDataref(string datarefPath, int value) { }
        public void WriteFSUIPC_FailureFlaps(bool active) { }
        #endregion

    }
}//ns
