/*
 * Keeps one Prepar3D SimConnect session for the host program and mirrors the user aircraft's state
 * into a shared SimData object. The host calls SetWindowHandle, then Connect, which builds every
 * data definition, event mapping and subscription and creates a one-second timer that Start and
 * Stop control. Window messages with the id from GetUserSimConnectWinEvent must be passed to
 * ReceiveSimConnectMessage, which runs the handlers that copy replies into Current and raise
 * RaiseFSEvent on plane change, crash, slew, pause and rate changes. Write methods push payload,
 * fuel, position, simvars, events, weather and AI traffic back to the sim, and most of them
 * swallow exceptions and report failure as false or a "KO" string.
 */
using PrilaVex;
using CCalsario;
using LockheedMartin.Prepar3D.SimConnect;
using GeoCoordinatePortable;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Timers;
using System.Linq;
using System.IO;
using System.Threading;


namespace CP3D
{
  /// <summary>
  /// simconnect is null before Connect and after Disconnect. The timer, the SimConnect handlers and
  /// the public write methods all read and write the same _curData.
  /// </summary>
  public class SimConnectP3D : IBaseSimConnectWrapper, IFlightShareTraffic
  {
    public SimConnectP3D()
    {
    }

    /// <summary>
    /// Passed to the SimConnect constructor, so it must be set through SetWindowHandle before
    /// Connect is called.
    /// </summary>
    private IntPtr wHandle;
    /// <summary>
    /// WM_USER (0x0400) plus 2. The host's window procedure compares incoming message ids with this
    /// value and calls ReceiveSimConnectMessage when they match.
    /// </summary>
    private const int WM_USER_SIMCONNECT = 0x0402;
    private SimConnect simconnect = null;
    /// <summary>
    /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so timer1_Tick runs apart from
    /// the thread that handles window messages.
    /// </summary>
    private System.Timers.Timer Timer1;
    /// <summary>
    /// Replaced on every Connect, so nothing from an earlier session carries over.
    /// </summary>
    private SimData _curData;
    public event EventHandler<FSEventArgs> RaiseFSEvent;

    enum NotificationGroup { group1 }
    /// <summary>
    /// True until InitPayload has run for the current aircraft. While it is true, timer1_Tick
    /// requests no payload weights.
    /// </summary>
    bool isFirstData = true;
    /// <summary>
    /// Set by the FLIGHTLOADED event or by a FlightLoaded state reply that matches
    /// requestFlightPath, and cleared by LoadFlight.
    /// </summary>
    bool flightLoaded;
    private string requestFlightPath = "";
    /// <summary>
    /// Zero means no simulated object has been assigned yet. DespawnLastObject treats zero as
    /// nothing to remove.
    /// </summary>
    private uint LastAIaircraftId;
    /// <summary>
    /// Starts at 0, so a first pause event carrying 0 raises nothing.
    /// </summary>
    private uint lastPauseState;
    public uint AiID;
    public SimData Current { get { return _curData; } }

    //Open Connection
    public string Connect()
    {
      // A failed open never returns this value: the catch below replaces it with the exception
      // message.
      string ret = "KO";
      
      try
      {
        // A failed open surfaces as a COMException. The catch returns its message, without a KO
        // prefix.
        simconnect = new SimConnect("CP3D", wHandle, WM_USER_SIMCONNECT, null, 0);
        if (simconnect == null)
        {
          return "KO:sim";
        }

        // Must exist before initDataRequest, which reads its VarDefs and Events tables.
        _curData = new SimData(SimType.P3D);
        // Definitions live on one connection, so a new one registers the written variables again.
        _writeDefIds.Clear();
        // initDataRequest swallows its own COMException, so a registration that fails partway
        // through still leaves Connect returning "OK".
        initDataRequest();

        // The timer is created stopped. Start must be called, and only after a successful Connect,
        // because Timer1 is otherwise null.
        Timer1 = new System.Timers.Timer(1000);
        Timer1.Elapsed += new ElapsedEventHandler(timer1_Tick);
        ret = "OK";
      }
      catch (COMException ee)
      {
        ret = ee.Message;
      }

      return ret;
    }
    public void Start()
    {
      Timer1.Start();
    }
    public void Stop()
    {
      Timer1.Stop();
    }
    public int GetUserSimConnectWinEvent()
    {
      return WM_USER_SIMCONNECT;
    }
    /// <summary>
    /// ReceiveMessage dispatches every queued reply to the handlers attached in initDataRequest, on
    /// the calling thread. Exceptions are ignored, including the one raised when simconnect is
    /// already null.
    /// </summary>
    public void ReceiveSimConnectMessage()
    {
      try
      {
        simconnect.ReceiveMessage();
      }
      catch
      {
      }
    }
    public void SetWindowHandle(IntPtr _hWnd)
    {
      wHandle = _hWnd;
    }
    /// <summary>
    /// Also called from inside the handlers for quit, crash and slew. After it returns, simconnect
    /// is null, so WriteSimVar and WriteMessage do nothing until the next Connect.
    /// </summary>
    public void Disconnect()
    {
      try
      {
        if (simconnect != null)
        {
          // The timer is stopped first so that no tick requests data on a connection that is being
          // disposed.
          Timer1.Stop();
          /// Unsubscribe from sim events
          simconnect.OnRecvEventFrame -= simconnect_OnRecvSysEventFrame;
          simconnect.OnRecvOpen -= new SimConnect.RecvOpenEventHandler(simconnect_OnRecvOpen);
          simconnect.OnRecvQuit -= new SimConnect.RecvQuitEventHandler(simconnect_OnRecvQuit);
          simconnect.OnRecvException -= new SimConnect.RecvExceptionEventHandler(simconnect_OnRecvException);
          simconnect.OnRecvSimobjectDataBytype -= new SimConnect.RecvSimobjectDataBytypeEventHandler(simconnect_OnRecvSimobjectDataBytype);
          simconnect.OnRecvSystemState -= new SimConnect.RecvSystemStateEventHandler(simconnect_OnRecvSysEvent);
          simconnect.OnRecvEvent -= new SimConnect.RecvEventEventHandler(simconnect_OnRecvEvent);

          // Dispose closes the connection. Clearing the field lets the null checks elsewhere
          // detect the closed state.
          simconnect.Dispose();
          simconnect = null;

        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Call order matters here: AddToDataDefinition appends fields in call order, and each
    /// RegisterDataDefineStruct type must match the resulting field layout of its id.
    /// </summary>
    public void initDataRequest()
    {
      try
      {
        simconnect.OnRecvOpen += new SimConnect.RecvOpenEventHandler(simconnect_OnRecvOpen);
        simconnect.OnRecvQuit += new SimConnect.RecvQuitEventHandler(simconnect_OnRecvQuit);
        simconnect.OnRecvException += new SimConnect.RecvExceptionEventHandler(simconnect_OnRecvException);
        // Sorting by Order fixes the field sequence of each definition id, so the structs
        // registered for those ids line up with the values the sim sends.
        foreach (SimVarDef d in _curData.VarDefs.OrderBy(x=>x.Order))
        {
          simconnect.AddToDataDefinition(d.Def, d.Name, d.Unit, (SIMCONNECT_DATATYPE)d.FSType, 0, SimConnect.SIMCONNECT_UNUSED);
        }


        // A single INITPOSITION field, which MoveTrafficAircraft writes to reposition a traffic
        // object.
        simconnect.AddToDataDefinition(DEFINITIONS.PlaneInit, "Initial Position", "", SIMCONNECT_DATATYPE.INITPOSITION, 0, SimConnect.SIMCONNECT_UNUSED);
        // Three fields, world X, world Z and ground velocity, in the order the TrafficVelocityData
        // struct must follow.
        simconnect.AddToDataDefinition(DEFINITIONS.TrafficVelocityData, "VELOCITY WORLD X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITIONS.TrafficVelocityData, "VELOCITY WORLD Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITIONS.TrafficVelocityData, "GROUND VELOCITY", "knots", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.RegisterDataDefineStruct<TrafficVelocityData>(DEFINITIONS.TrafficVelocityData);
        // Seven fields written by MovePlane. Altitude is declared in meters here, so any value
        // written through this definition is read as meters.
        simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "Plane Latitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "Plane Longitude", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "PLANE ALTITUDE", "meters", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "Plane Pitch Degrees", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "Plane Bank Degrees", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "Plane Heading Degrees True", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITIONS.PositionData, "GROUND VELOCITY", "Knots", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);

        // StSim and StPlane are bound to the DEFINITIONS.Sim and DEFINITIONS.Plane ids, whose
        // fields come from the VarDefs loop above.
        simconnect.RegisterDataDefineStruct<StSim>(DEFINITIONS.Sim);
        simconnect.RegisterDataDefineStruct<StPlane>(DEFINITIONS.Plane);

        /// catch a simobject data request
        simconnect.OnRecvSimobjectDataBytype += new SimConnect.RecvSimobjectDataBytypeEventHandler(simconnect_OnRecvSimobjectDataBytype);
        // Replies to the RequestDataOnSimObject requests below (refresh, exit type, exit open)
        // arrive here and are forwarded to DataReceived.
        simconnect.OnRecvSimobjectData += new SimConnect.RecvSimobjectDataEventHandler(simconnect_OnRecvSimobjectData);

        simconnect.OnRecvEvent += new SimConnect.RecvEventEventHandler(simconnect_OnRecvEvent);
        // Frame events carry the current simulation speed, which feeds _curData.SimulationRate.
        simconnect.OnRecvEventFrame += simconnect_OnRecvSysEventFrame;
        simconnect.OnRecvAssignedObjectId += simconnect_OnRecvAssignedObjectId;


        simconnect.OnRecvSystemState += new SimConnect.RecvSystemStateEventHandler(simconnect_OnRecvSysEvent);
        // The reply reaches simconnect_OnRecvSysEvent under ACPath and sets the aircraft path, the
        // cfg path, the editor and isFullLoaded.
        simconnect.RequestSystemState(DATA_REQUESTS.ACPath, "AircraftLoaded");

        // group1 carries the rate, pause and PTransmitEvent transmissions. It is made non-maskable
        // and given the highest priority.
        simconnect.MapClientEventToSimEvent(EVENTS.SIM_RATE_DECR, "SIM_RATE_DECR");
        simconnect.AddClientEventToNotificationGroup(NotificationGroup.group1, EVENTS.SIM_RATE_DECR, false);
        simconnect.MapClientEventToSimEvent(EVENTS.SIM_RATE_INCR, "SIM_RATE_INCR");
        simconnect.AddClientEventToNotificationGroup(NotificationGroup.group1, EVENTS.SIM_RATE_INCR, false);
        simconnect.SetNotificationGroupPriority(NotificationGroup.group1, SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST);
        // PAUSE and UNPAUSE are mapped but not added to any group. SetPause transmits them
        // directly.
        simconnect.MapClientEventToSimEvent(EVENTS.PAUSE, "PAUSE_ON");
        simconnect.MapClientEventToSimEvent(EVENTS.UNPAUSE, "PAUSE_OFF");

        // Three fields, heading, pushback state and parking brake, in the order the
        // RefreshDataStruct layout must follow.
        simconnect.AddToDataDefinition(DEFINITION.RefreshDataStruct, "Plane Heading Degrees True", "degrees", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITION.RefreshDataStruct, "Pushback State", "Enum", SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITION.RefreshDataStruct, "Brake Parking Position", "Bool", SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);

        // Each of these ids holds one field, so PSetData can write it with a single int or double.
        simconnect.AddToDataDefinition(DEFINITION.PushbackWait, "Pushback Wait", "Bool", SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITION.VelocityX, "Velocity Body X", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITION.VelocityY, "Velocity Body Y", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITION.VelocityZ, "Velocity Body Z", "feet per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);

        simconnect.AddToDataDefinition(DEFINITION.RotationX, "Rotation Velocity Body X", "degrees per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITION.RotationY, "Rotation Velocity Body Y", "degrees per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.AddToDataDefinition(DEFINITION.RotationZ, "Rotation Velocity Body Z", "degrees per second", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);


        // Twenty exit-type fields, indexed 0 to 19, so ExitDataStruct must hold twenty doubles.
        // The exit-open loop below builds the same shape.
        for (uint i = 0; i < 20; i++)
        {
          simconnect.AddToDataDefinition(DEFINITION.ExitTypeStruct, string.Format("Exit Type:{0}", i), "Enum", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        }
        for (uint i = 0; i < 20; i++)
        {
          simconnect.AddToDataDefinition(DEFINITION.ExitOpenStruct, string.Format("Exit Open:{0}", i), "percent over 100", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        }

        // SetFuel writes one level to every tank through the eleven tank level variables of
        // VarDefs, in their order.
        foreach (SimVarDef level in _curData.VarDefs.Where(x => x.Name.StartsWith("FUEL TANK") && x.Name.EndsWith(" LEVEL")))
        {
          simconnect.AddToDataDefinition(DEFINITION.SetFuel, level.Name, level.Unit, SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        }

        simconnect.RegisterDataDefineStruct<RefreshDataStruct>(DEFINITION.RefreshDataStruct);
        simconnect.RegisterDataDefineStruct<ExitDataStruct>(DEFINITION.ExitTypeStruct);
        simconnect.RegisterDataDefineStruct<ExitDataStruct>(DEFINITION.ExitOpenStruct);

        simconnect.RegisterDataDefineStruct<int>(DEFINITION.PushbackWait);
        simconnect.RegisterDataDefineStruct<double>(DEFINITION.VelocityX);
        simconnect.RegisterDataDefineStruct<double>(DEFINITION.VelocityY);
        simconnect.RegisterDataDefineStruct<double>(DEFINITION.VelocityZ);
        simconnect.RegisterDataDefineStruct<double>(DEFINITION.RotationX);
        simconnect.RegisterDataDefineStruct<double>(DEFINITION.RotationY);
        simconnect.RegisterDataDefineStruct<double>(DEFINITION.RotationZ);

        simconnect.MapClientEventToSimEvent(TEvents.TOGGLE_PUSHBACK, "TOGGLE_PUSHBACK");
        simconnect.MapClientEventToSimEvent(TEvents.TOGGLE_JETWAY, "TOGGLE_JETWAY");
        simconnect.MapClientEventToSimEvent(TEvents.TOGGLE_AIRCRAFT_EXIT, "TOGGLE_AIRCRAFT_EXIT");
        simconnect.MapClientEventToSimEvent(TEvents.TOGGLE_PARKING_BRAKES, "PARKING_BRAKES");
        simconnect.MapClientEventToSimEvent(TEvents.TOGGLE_RAMPTRUCK, "TOGGLE_RAMPTRUCK");
        simconnect.MapClientEventToSimEvent(TEvents.SET_TUG_HEADING, "KEY_TUG_HEADING");
        simconnect.MapClientEventToSimEvent(TEvents.REQUEST_FUEL, "REQUEST_FUEL_KEY");
        simconnect.MapClientEventToSimEvent(TEvents.REQUEST_LUGGAGE, "REQUEST_LUGGAGE");
        simconnect.MapClientEventToSimEvent(TEvents.REQUEST_POWER_SUPPLY, "REQUEST_POWER_SUPPLY");
        simconnect.MapClientEventToSimEvent(TEvents.REQUEST_CATERING, "REQUEST_CATERING");

        // With the CHANGED flag and a SECOND period, the sim checks once a second but only sends a
        // reply when a value has changed.
        simconnect.RequestDataOnSimObject(DATA_REQUESTS.RefreshDataRequest, DEFINITION.RefreshDataStruct, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0);
        simconnect.RequestDataOnSimObject(DATA_REQUESTS.ExitTypeRequest, DEFINITION.ExitTypeStruct, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0);
        simconnect.RequestDataOnSimObject(DATA_REQUESTS.ExitOpenRequest, DEFINITION.ExitOpenStruct, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0);


        // Every extra event in the SimData table is mapped and put in the Sim group, so those events
        // reach simconnect_OnRecvEvent.
        foreach (Enum x in _curData.Events.Keys)
        {
          simconnect.MapClientEventToSimEvent(x, _curData.Events[x]);
          simconnect.AddClientEventToNotificationGroup(NOTIFICATION_GROUPS.Sim, x, false);
        }
        simconnect.SetNotificationGroupPriority(NOTIFICATION_GROUPS.Sim, SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST);
        // Subscriptions come last, after the events and groups they rely on have been set up.
        subscribeToSystemEvent();

      }
      catch (COMException)
      {
      }
    }

    /// <summary>
    /// Subscribes to seven system events and then sets their delivery state.
    /// </summary>
    void subscribeToSystemEvent()
    {
      simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.AIRLOADED, "AircraftLoaded");
      simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.SIMSTART, "SimStart");
      simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.SIMSTOP, "SimStop");
      simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.FLIGHTLOADED, "FlightLoaded");
      simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.FLIGHTSAVED, "FlightSaved");

      // The Pause event reaches simconnect_OnRecvEvent, where its dwData is read as the pause
      // state.
      simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.PAUSED, "Pause");

      simconnect.SubscribeToSystemEvent(SYSTEMEVENTS.FRAME, "FRAME");

      // Set initial state of some events

      simconnect.SetSystemEventState(SYSTEMEVENTS.SIMSTART, SIMCONNECT_STATE.OFF);
      // OFF suspends delivery of these events. Of the subscriptions made here, only Pause and
      // FRAME stay active. FRAME is turned ON explicitly because the rate methods switch it off
      // and back on.
      simconnect.SetSystemEventState(SYSTEMEVENTS.SIMSTOP, SIMCONNECT_STATE.OFF);
      simconnect.SetSystemEventState(SYSTEMEVENTS.AIRLOADED, SIMCONNECT_STATE.OFF);
      simconnect.SetSystemEventState(SYSTEMEVENTS.FLIGHTLOADED, SIMCONNECT_STATE.OFF);
      simconnect.SetSystemEventState(SYSTEMEVENTS.FLIGHTSAVED, SIMCONNECT_STATE.OFF);
      simconnect.SetSystemEventState(SYSTEMEVENTS.FRAME, SIMCONNECT_STATE.ON); 
    }

    protected virtual void OnRaiseCustomEvent(FSEventArgs e)
    {
      var raiseEvent = RaiseFSEvent;
      // Raise the event in a thread-safe manner using the ?. operator.
      raiseEvent?.Invoke(this, e);
    }
    /// <summary>
    /// The float speed is truncated to an int, so 0.25x becomes 0 and 4.0x becomes 4.
    /// simconnect_OnRecvSimobjectDataBytype copies this value into Sim.SimulationRate.
    /// </summary>
    void simconnect_OnRecvSysEventFrame(SimConnect sender, SIMCONNECT_RECV_EVENT_FRAME recEvent)
    {
      _curData.SimulationRate = (int)recEvent.fSimSpeed;
    }

    /// <summary>
    /// Replies to RequestSystemState calls, told apart by the request id passed to each request.
    /// </summary>
    void simconnect_OnRecvSysEvent(SimConnect sender, SIMCONNECT_RECV_SYSTEM_STATE recEvent)
    {
      switch (recEvent.dwRequestID)
      {
        case (uint)DATA_REQUESTS.ACPath:
          _curData.PlaneAirPath = recEvent.szString;
          // Example: a path ending in Aircraft\X\X.air gives PlaneAirData ending in
          // Aircraft\X\aircraft.cfg.
          FileInfo di = new FileInfo(_curData.PlaneAirPath);
          _curData.PlaneAirData = di.Directory.FullName + "\\aircraft.cfg";
          // PlaneAirData must already be set, because GetPlaneEditor reads the cfg it points to.
          _curData.PlaneEditor = GetPlaneEditor();
          // Set last, so the payload setup gated on isFullLoaded only runs once the cfg path
          // exists.
          _curData.isFullLoaded = true;
          break;
        case (uint)DATA_REQUESTS.SimulationRate:
          break;
        case (uint)DATA_REQUESTS.FlightLoaded:
          // timer1_Tick asks for this state every second. The flag is set only when the path
          // matches LoadFlight's argument exactly, with case counted.
          if (recEvent.szString == requestFlightPath)
          {
            flightLoaded = true;
          }
          break;
      }
    }

    void simconnect_OnRecvEvent(SimConnect sender, SIMCONNECT_RECV_EVENT recEvent)
    {
      // Only the three system events below are acted on. Any other event id falls through without
      // effect.
      switch ((SYSTEMEVENTS)recEvent.uEventID)
      {
        case SYSTEMEVENTS.FLIGHTSAVED:
          RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.FlightSaved, ""));
          break;
        case SYSTEMEVENTS.FLIGHTLOADED:
          flightLoaded = true;
          break;
        case SYSTEMEVENTS.PAUSED:
          // Only transitions raise an event. 1 raises Paused, 2 raises PausePosition, and every
          // other value, including 0, raises Unpaused.
          if (recEvent.dwData != lastPauseState)
          {
            lastPauseState = recEvent.dwData;
            if (recEvent.dwData == 1)
              RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Paused, ""));
            else if (recEvent.dwData == 2)
              RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.PausePosition, ""));
            else
              RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Unpaused, ""));
          }
          break;
      }
    }

    /// <summary>
    /// Sends year, day of year (1 to 366, not day of month), hour and minute. Seconds are dropped.
    /// There is no catch, so a closed or null connection throws to the caller.
    /// </summary>
    public void WriteDateAndTime(DateTime utc)
    {
      simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, TEvents.ZULU_YEAR_SET, (uint)utc.Year, NOTIF_GROUP.ZULU_YEAR_SET, SIMCONNECT_EVENT_FLAG.DEFAULT);
      simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, TEvents.ZULU_DAY_SET, (uint)utc.DayOfYear, NOTIF_GROUP.ZULU_DAY_SET, SIMCONNECT_EVENT_FLAG.DEFAULT);
      simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, TEvents.ZULU_HOURS_SET, (uint)utc.Hour, NOTIF_GROUP.ZULU_HOURS_SET, SIMCONNECT_EVENT_FLAG.DEFAULT);
      simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, TEvents.ZULU_MINUTES_SET, (uint)utc.Minute, NOTIF_GROUP.ZULU_MINUTES_SET, SIMCONNECT_EVENT_FLAG.DEFAULT);
    }

    public void WriteMessage(string message, MessageTypeEnum type = MessageTypeEnum.Info, short seconds = 5)
    {

      try
      {
        // Text is cut to at most 128 characters. Shorter text is kept whole.
        message = message.Substring(0, Math.Min(message.Length, 128));
        // Black is the fallback for any MessageTypeEnum value that the switch doesn't list.
        SIMCONNECT_TEXT_TYPE stype = SIMCONNECT_TEXT_TYPE.PRINT_BLACK;
        switch (type)
        {
          case MessageTypeEnum.Info: stype = SIMCONNECT_TEXT_TYPE.PRINT_BLUE; break;
          case MessageTypeEnum.Success: stype = SIMCONNECT_TEXT_TYPE.PRINT_GREEN; break;
          case MessageTypeEnum.Warning: stype = SIMCONNECT_TEXT_TYPE.PRINT_YELLOW; break;
          case MessageTypeEnum.Error: stype = SIMCONNECT_TEXT_TYPE.PRINT_RED; break;
        }
        if (simconnect != null)
          simconnect.Text(stype, seconds, DEFINITION.Text, message);
      }
      catch (Exception)
      {
      }
    }

    void simconnect_OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
    {
    }
    /// <summary>
    /// The event is raised before Disconnect, while the connection object still exists.
    /// </summary>
    void simconnect_OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
    {
      RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.SimStopped, "quit"));
      Disconnect();
    }
    void simconnect_OnRecvException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
    {
    }

    void simconnect_OnRecvSimobjectData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA recEvent)
    {
      // The whole reply object is passed on. Subscribers tell the data apart by the request id.
      ReceiveData((DATA_REQUESTS)recEvent.dwRequestID, recEvent);
    }

    void simconnect_OnRecvSimobjectDataBytype(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
    {
      // A copy of the previous Sim values, used below to detect changes between two polls.
      StSim oldSim = _curData.Sim;
      switch ((DATA_REQUESTS)data.dwRequestID)
      {
        case DATA_REQUESTS.Sim:
          _curData.Sim = (StSim)data.dwData[0];
          // A new aircraft name means a new aircraft. The path is asked for again, and isFirstData
          // is reset so its payload stations are set up again once the reply has set the path,
          // the editor and isFullLoaded.
          if (_curData.Sim.PlaneName != oldSim.PlaneName)
          {
            _curData.isFullLoaded = false;
            simconnect.RequestSystemState(DATA_REQUESTS.ACPath, "AircraftLoaded");
            _curData.AircraftName2 = _curData.Sim.PlaneName;
            isFirstData = true;
            RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.PlaneChanged, _curData.Sim.PlaneName));
          }

          // Payload definitions are built once per aircraft, and only after the sim reports a
          // nonzero station count and the aircraft's path is known.
          if (isFirstData && _curData.isFullLoaded && _curData.Sim.PayloadStationCount != 0)
          {
            InitPayload(_curData.Sim.PayloadStationCount);
            isFirstData = false;
          }

          // A crash flag that changes to nonzero closes the connection before the event is raised,
          // and the early return skips the rate check and the GForce reset.
          if (_curData.Sim.CrashFlag != oldSim.CrashFlag && _curData.Sim.CrashFlag != 0)
          {
            Disconnect();
            RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Crashed, _curData.Sim.CrashFlag));
            return;
          }

          // Entering slew closes the connection the same way. Leaving slew raises nothing.
          if ((_curData.Sim.isSlewActive != oldSim.isSlewActive) && _curData.Sim.isSlewActive)
          {
            Disconnect();
            RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Slew, _curData.Sim.isSlewActive));
            return;
          }

          // The rate comes from frame events, not from the polled struct, so the comparison below
          // sees frame-reported changes.
          _curData.Sim.SimulationRate = _curData.SimulationRate;
          if (_curData.Sim.SimulationRate != oldSim.SimulationRate)
          {
            RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.SimulationRate, _curData.Sim.SimulationRate));
          }
          break;
        case DATA_REQUESTS.Plane:
          _curData.Plane = (StPlane)data.dwData[0];
          // A per-second rate times 60 gives a per-minute rate: 10 becomes 600.
          _curData.Plane.Vs = _curData.Plane.VelocityWorldY * 60;
          break;
        case DATA_REQUESTS.AutoPilot:
          _curData.AutoPilot = (StAutoPilot)data.dwData[0];
          break;
        case DATA_REQUESTS.NavCom:
          _curData.NavCom = (StNavCom)data.dwData[0];
          // The hex digits of the code are read back as a decimal number: 0x1200 (4608) prints as
          // "1200" and becomes 1200.
          _curData.NavCom.Transponder = uint.Parse(_curData.NavCom.Transponder.ToString("X"));
          break;
        default:
          // Any request id at or above PayloadWeight is taken as a payload station reply.
          if (data.dwRequestID >= (uint)DATA_REQUESTS.PayloadWeight)
          {
            // The payload station index is the request id minus PayloadWeight, one request per
            // station.
            uint index = data.dwRequestID - (uint)DATA_REQUESTS.PayloadWeight;
            _curData.PayloadWeights[index] = (double)data.dwData[0];
            _curData.Payloads.Where(x => x.Number == index).FirstOrDefault().Value = (double)data.dwData[0];
          }
          break;
      }
      // Reached after every reply except the crash and slew returns, so GForce stays 0 in Current.
      _curData.Plane.GForce = 0;
    }

    /// <summary>
    /// Runs once a second on a pool thread. The Sim and Plane requests target the user aircraft
    /// with radius 0, and their replies reach simconnect_OnRecvSimobjectDataBytype.
    /// </summary>
    void timer1_Tick(object sender, ElapsedEventArgs e)
    {
      simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.Sim, DEFINITIONS.Sim, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
      simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.Plane, DEFINITIONS.Plane, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
      if (isFirstData == false)
      {
        // Only stations whose stored weight is still 0 are polled, up to 20. Once a nonzero weight
        // is stored, that station is no longer requested.
        for (int istation = 0; istation < _curData.Sim.PayloadStationCount; istation++)
        {
          if (istation > 19) break;
          if (_curData.PayloadWeights[istation] == 0)
          {
            simconnect.RequestDataOnSimObjectType(DATA_REQUESTS.PayloadWeight + istation, DEFINITIONS.PayloadWeight + istation, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
          }
        }
      }
      simconnect.RequestSystemState(DATA_REQUESTS.FlightLoaded, "FlightLoaded");
    }


    /// <summary>
    /// Sends one double to defid, so that definition must hold a single FLOAT64 field. True only
    /// means the call did not throw, because SimConnect reports errors later through
    /// OnRecvException.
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
    /// ns is capped at 20 stations. Every station's definition is cleared and rebuilt, and the
    /// weight arrays are reset to zeros so timer1_Tick polls every station again.
    /// </summary>
    void InitPayload(int ns)
    {
      ns = Math.Min(ns, 20);
      // A new aircraft replaces the stations and definitions of the last one.
      _curData.Payloads = new List<Cpayload>();
      for (int istation = 0; istation < ns; istation++)
      {
        simconnect.ClearDataDefinition(DEFINITIONS.PayloadWeight + istation);
        // Station variables are 1-based while Payloads is 0-based: Number 0 reads PAYLOAD STATION
        // WEIGHT:1.
        simconnect.AddToDataDefinition(DEFINITIONS.PayloadWeight + istation, "PAYLOAD STATION WEIGHT:" + (istation + 1).ToString(), "pounds", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
        simconnect.RegisterDataDefineStruct<Double>(DEFINITIONS.PayloadWeight + istation);
        _curData.Payloads.Add(new Cpayload() { Number = istation });
      }
      _curData.PayloadWeights = new double[ns];
      _curData.PayloadNames = new string[ns];
      List<AircraftCfgData> list = AircraftCfg.FromFile(_curData.PlaneAirData);
      int cnt = 0;
      // Non-empty station names fill stations 0, 1, 2 in cfg order, lowercased with spaces
      // removed, so "Co Pilot" becomes "copilot". Empty names don't use up an index.
      foreach (var x in list.Where(x => x.Key.StartsWith("station_name")))
      {
        if (cnt > 19) break;
        if (!string.IsNullOrEmpty(x.Value))
        {
          _curData.Payloads.Where(m => m.Number == cnt).FirstOrDefault().Name = x.Value.ToLower().Replace(" ", "");
          _curData.PayloadNames[cnt] = x.Value.ToLower().Replace(" ", "");
          cnt++;
        }
      }
      cnt = 0;
      foreach (var x in list.Where(x => x.Key.StartsWith("station_load")))
      {
        if (cnt > 19) break;
        // The station number comes from the text after the first dot of the key: "station_load.3"
        // gives 3.
        int index = int.Parse(x.Key.Split('.')[1]);
        string[] vals = x.Value.Split(',');
        Cpayload pay = _curData.Payloads.Where(m => m.Number == index).FirstOrDefault();
        if (pay != null)
        {
          // When the cfg gives no name, the last comma-separated field of the load line is used as
          // the name.
          if (string.IsNullOrEmpty(pay.Name))
            pay.Name = vals[vals.Length - 1].ToLower().Replace(" ", "");
          // Crew is tested before pax, so "copilot" is crew and "firstclass" is pax. A name
          // matching neither list is cargo.
          if (pay.Name.Contains("ilot") || pay.Name.Contains("officer") || pay.Name.Contains("crew") || pay.Name.Contains("flighteng") || pay.Name.Contains("navigator") || pay.Name.Contains("captain"))
            pay.Class = "crew";
          else if (pay.Name.Contains("pax") || pay.Name.Contains("pass") || pay.Name.Contains("row") || pay.Name.Contains("class") || pay.Name.Contains("zone"))
            pay.Class = "pax";
          else
            pay.Class = "cargo";
          double val = 0;
          // When the first field isn't a number, TryParse leaves val at 0.
          double.TryParse(vals[0], out val);
          pay.InitialValue = val;
          // PayloadNames takes the station's resolved name, in load-line order.
          _curData.PayloadNames[cnt++] = pay.Name;
        }
      }
      _curData.GetTanks();

      /// prepare the set weight struct
      SetupSetPayloadStruct(ns);
    }
    /// <summary>
    /// One INT32 field per station, 1 to ns, so FSSetPayloadStruct must carry exactly ns ints in
    /// station order.
    /// </summary>
    void SetupSetPayloadStruct(int ns)
    {
      simconnect.ClearDataDefinition(DEFINITIONS.SetPayload);
      for (int istation = 0; istation < ns; istation++)
      {
        int istationindex = istation + 1;
        simconnect.AddToDataDefinition(DEFINITIONS.SetPayload, "PAYLOAD STATION WEIGHT:" + istationindex.ToString(), "pounds", SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);
      }
      simconnect.RegisterDataDefineStruct<FSSetPayloadStruct>(DEFINITIONS.SetPayload);
    }

    /// <summary>
    /// Builds the full station array, because the definition writes every station at once. Weights
    /// are truncated to whole pounds, so 170.9 is sent as 170.
    /// </summary>
    public string SetPayload(string stationname, double weight)
    {
      string ret = "KO";
      try
      {
        FSSetPayloadStruct st = new FSSetPayloadStruct();
        st.Payloads = new int[Current.PayloadWeights.Length];
        // The named station's new weight is added as well, so this holds the whole payload, not
        // only the other stations.
        double totalOtherWeight = 0;
        for (int istation = 0; istation < Current.PayloadWeights.Length; istation++)
        {
          if (istation > 19) break;
          if (Current.PayloadNames[istation] != stationname)
          {
            totalOtherWeight += Current.PayloadWeights[istation];
            st.Payloads[istation] = (int)Current.PayloadWeights[istation];
          }
          else
          {
            totalOtherWeight += weight;
            st.Payloads[istation] = (int)weight;
          }
        }

        // Example: max gross 10000, fuel 3000 and payload 7500 gives -500, so the call returns the
        // KO message and sends nothing.
        if ((Current.Sim.MaxGrossWeight - Current.Sim.FuelTotalQuantityWeight - totalOtherWeight) < 0) return "KO:Poids maxi.atteint";
        simconnect.SetDataOnSimObject(DEFINITIONS.SetPayload, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, st);
        // Stored weights change only after the write call returns. Every station carrying the same
        // name gets the new weight.
        for (int istation = 0; istation < st.Payloads.Length && istation < 20; istation++)
          if (Current.PayloadNames[istation] == stationname) Current.PayloadWeights[istation] = weight;
        ret = "OK";
      }
      catch (Exception)
      {

      }

      return ret;
    }
    public string SetFuel(double volume)
    {
      string ret = "KO";
      try
      {
        // Every tank gets the same level: the volume in gallons over the total capacity.
        object level = volume / Current.FuelCapacity();
        // The level is boxed once and repeated eleven times, one value for each field of the
        // SetFuel definition. Example: a volume of 500 over a capacity of 1000 sends 0.5 to each
        // tank.
        simconnect.SetDataOnSimObject(DEFINITION.SetFuel, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, Enumerable.Repeat(level, 11).ToArray());
        ret = "OK";
      }
      catch (Exception ex)
      {
        ret = "KO:"+  ex.Message;        
      }

      return ret;
    }

    /// <summary>
    /// Reads the first aircraft.cfg key starting with ui_createdby and trims its value. A missing
    /// key or a read failure gives "".
    /// </summary>
    public string GetPlaneEditor()
    {
      string ret = "";
      try
      {
        AircraftCfgData data = AircraftCfg.FromFile(_curData.PlaneAirData).Where(x => x.Key.StartsWith("ui_createdby")).FirstOrDefault();
        if (data != null)
        {
          ret = data.Value.Trim();
        }
      }
      catch (Exception)
      {
      }
      return ret;
    }

    public void TransmitEvent(Enum group, Enum simevent)
    {
      // With GROUPID_IS_PRIORITY, the group argument is read as a priority value rather than as a
      // group id. The data is always 0, and there is no catch.
      simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, simevent, 0, group, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
    }
    public bool LoadWeatherTheme(string theme)
    {
      bool ret = false;
      try
      {
        // True only means the request was sent without an exception.
        simconnect.WeatherSetModeTheme(theme);
        ret = true;
      }
      catch (Exception)
      {

      }
      return ret;
    }
    /// <summary>
    /// One increase or decrease step per call. FRAME delivery is paused while the event is sent and
    /// resumed afterwards.
    /// </summary>
    public bool SetSimulationRate(bool isMinus)
    {
      bool ret = false;
      try
      {
        simconnect.SetSystemEventState(SYSTEMEVENTS.FRAME, SIMCONNECT_STATE.OFF);
        if (isMinus)
        {
          simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SIM_RATE_DECR, 1, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.DEFAULT);
        }
        else
        {
          simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, EVENTS.SIM_RATE_INCR, 1, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.DEFAULT);
        }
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
        // Each SIM_RATE_DECR halves the rate, so the step count is log2 of the rate. For example,
        // 8x takes 3 steps to reach 1x. Other values send nothing.
        if (_curData.Sim.SimulationRate == 64)
          cnt = 6;
        else if (_curData.Sim.SimulationRate == 32)
          cnt = 5;
        else if (_curData.Sim.SimulationRate == 16)
          cnt = 4;
        else if (_curData.Sim.SimulationRate == 8)
          cnt = 3;
        else if (_curData.Sim.SimulationRate == 4)
          cnt = 2;
        else if (_curData.Sim.SimulationRate == 2)
          cnt = 1;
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
        // PAUSE_ON is sent with data 1 and PAUSE_OFF with data 0. The resulting state comes back
        // through the Pause subscription and raises the pause events.
        if (isPause)
        {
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

    void simconnect_OnRecvAssignedObjectId(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data)
    {
      // AISpawn replies record the id that DespawnLastObject removes.
      if (data.dwRequestID == (uint)DATA_REQUESTS.AISpawn)
      {
        AiID = data.dwObjectID;
        LastAIaircraftId = AiID;
        return;
      }
      // Ids at or above FSTrafficSpawn are traffic spawns. Subscribers pair the request id passed
      // to SpawnTrafficAircraft with the new object id. Exceptions thrown by subscribers are
      // ignored, and other ids are dropped.
      if (data.dwRequestID >= (uint)DATA_REQUESTS.FSTrafficSpawn)
      {
        try
        {
          TrafficObjectAssigned?.Invoke(this, new TrafficObjectAssignedArgs { RequestId = data.dwRequestID, ObjectId = data.dwObjectID });
        }
        catch (Exception) { }
      }
    }

    public event EventHandler<TrafficObjectAssignedArgs>? TrafficObjectAssigned;
    /// <summary>
    /// DespawnLastObject is the only method shown here that takes this lock.
    /// </summary>
    private static readonly object simconnectLock = new object();

    /// <summary>
    /// The object id arrives later through simconnect_OnRecvAssignedObjectId under reqId, so reqId
    /// must be at or above FSTrafficSpawn for TrafficObjectAssigned to fire.
    /// </summary>
    public bool SpawnTrafficAircraft(string title, string tailNumber, double lat, double lon,
        double altFt, double pitch, double bank, double headingDeg,
        double gsKts, bool onGround, uint reqId)
    {
      try
      {
        var initPos = new SIMCONNECT_DATA_INITPOSITION
        {
          Latitude = lat,
          Longitude = lon,
          Altitude = altFt,
          Pitch = pitch,
          Bank = bank,
          Heading = headingDeg,
          OnGround = onGround ? 1u : 0u,
          Airspeed = (uint)Math.Max(0, gsKts)
        };

        simconnect.AICreateNonATCAircraft(title, tailNumber, initPos, (DATA_REQUESTS)reqId);
        return true;
      }
      catch (Exception ex)
      {
        // Failures are appended to the day's log file, and the method returns false.
        ErrorLog($"P3D/SpawnTraffic [{title}|{tailNumber}]", ex);
        return false;
      }
    }


    /// <summary>
    /// Rewrites the whole initial position of the object through PlaneInit, which moves it straight
    /// to the new place with airspeed 0.
    /// </summary>
    public bool MoveTrafficAircraft(uint objectId, TrafficInjectionData data)
    {
      try
      {
        var initPos = new SIMCONNECT_DATA_INITPOSITION
        {
          Latitude = data.Latitude,
          Longitude = data.Longitude,
          Altitude = data.Altitude,
          Pitch = data.Pitch,
          Bank = data.Bank,
          Heading = data.Heading,
          OnGround = (uint)data.OnGround,
          Airspeed = 0
        };
        simconnect.SetDataOnSimObject(DEFINITIONS.PlaneInit, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, initPos);
        return true;
        
      }
      catch (Exception)
      {
        return false;
      }
    }

    public void UpdateTrafficAircraftVelocity(uint objectId, TrafficVelocityData vel)
    {
      try
      {
        // The struct fields must follow the TrafficVelocityData definition order: world X, world
        // Z, then ground velocity.
        simconnect.SetDataOnSimObject(DEFINITIONS.TrafficVelocityData, objectId, SIMCONNECT_DATA_SET_FLAG.DEFAULT, vel);
      }
      catch (Exception) { }
    }
    public void RemoveTrafficAircraft(uint objectId)
    {
      try
      {
        // Replies to this request come back under AI_DESPAWN. Errors are ignored.
        simconnect.AIRemoveObject(objectId, DATA_REQUESTS.AI_DESPAWN);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// The spawn uses request id AISpawn, so its assigned id replaces LastAIaircraftId. Only the
    /// most recent object is tracked.
    /// </summary>
    public bool SpawnObject(Object2Spawn obj)
    {
      try
      {
        SIMCONNECT_DATA_INITPOSITION initPos = new SIMCONNECT_DATA_INITPOSITION()
        {
          Altitude = obj.Altitude,
          Latitude = obj.Latitude,
          Longitude = obj.Longitude,
          Pitch = obj.Pitch,
          Bank = obj.Bank,
          Heading = obj.Heading,
          OnGround = obj.OnGround,
          Airspeed = obj.Airspeed
        };
        simconnect.AICreateSimulatedObject(obj.Title, initPos, DATA_REQUESTS.AISpawn);
      }
      catch (Exception)
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Returns true when nothing has been spawned yet, and false only if the remove call throws.
    /// </summary>
    public bool DespawnLastObject()
    {
      bool ret = false;
      try
      {
        if (LastAIaircraftId != 0)
        {
          lock (simconnectLock)
          {
            simconnect.AIRemoveObject(LastAIaircraftId, DATA_REQUESTS.AI_DESPAWN);
            ret = true;
          }
        }
        else
          ret = true;
      }
      catch (Exception)
      {
      }
      return ret;
    }
    /// <summary>
    /// Returns true on every path, including a null list and a failed send.
    /// </summary>
    public bool SetSOWaypoints(uint objectid, List<SpawnObjectWaypoint> wpts)
    {
      try
      {
        if (wpts != null)
        {
          // The list is copied into an object array so it is sent as a variable-length waypoint
          // list, which replaces the one a previous call defined. The last waypoint wraps to the
          // first.
          simconnect.ClearDataDefinition(DEFINITIONS.SpawnWaypoints);
          simconnect.AddToDataDefinition(DEFINITIONS.SpawnWaypoints, "AI WAYPOINT LIST", "number", SIMCONNECT_DATATYPE.WAYPOINT, 0, SimConnect.SIMCONNECT_UNUSED);
          SIMCONNECT_DATA_WAYPOINT[] wayPoints = new SIMCONNECT_DATA_WAYPOINT[wpts.Count];
          for (int i = 0; i < wpts.Count; i++)
          {
            if (i == wpts.Count - 1)
              wayPoints[i].Flags = (uint)(SIMCONNECT_WAYPOINT_FLAGS.WRAP_TO_FIRST | SIMCONNECT_WAYPOINT_FLAGS.SPEED_REQUESTED);
            else
              wayPoints[i].Flags = (uint)(SIMCONNECT_WAYPOINT_FLAGS.SPEED_REQUESTED);
            wayPoints[i].Altitude = wpts[i].Altitude;
            wayPoints[i].Latitude = wpts[i].Latitude;
            wayPoints[i].Longitude = wpts[i].Longitude;
            wayPoints[i].ktsSpeed = wpts[i].KtsSpeed;
          }
          object[] data = new object[wayPoints.Length];
          wayPoints.CopyTo(data, 0);
          simconnect.SetDataOnSimObject(DEFINITIONS.SpawnWaypoints, objectid, SIMCONNECT_DATA_SET_FLAG.DEFAULT, data);


        }

      }
      catch (Exception)
      {
      }
      return true;
    }
    
    public void LoadFlight(string file)
    {      
      try      
      {
        // The flag is cleared before the request. It is set again by the FLIGHTLOADED event or by
        // a tick whose FlightLoaded state matches requestFlightPath.
        flightLoaded = false;
        requestFlightPath = file;
        simconnect.FlightLoad(file);
      }
      catch (Exception )
      {
      }
    }


    public bool LoadFlightPlan(string fpath)
    {
      bool ret = false;
      try
      {
        // True only means the request was sent without an exception.
        simconnect.FlightPlanLoad(fpath);
        ret = true;
      }
      catch (Exception)
      {

      }
      return ret;
    }

    /// <summary>
    /// Writes the seven PositionData fields to the user aircraft. Altitude is read as meters, pitch
    /// as 0, bank as -1 degree, heading as the course, and speed as ground velocity in knots.
    /// </summary>
    public bool MovePlane(GeoCoordinate wp)
    {
      bool ret = false;
      try
      {
        PositionData pos;
        pos.Altitude = wp.Altitude;
        pos.Latitude = wp.Latitude;
        pos.Longitude = wp.Longitude;
        pos.Pitch = -0;
        pos.Bank = -1;
        pos.Heading = wp.Course;
        pos.Speed = wp.Speed;
        // Object 0 is the user aircraft. The fields go in the order of the PositionData definition.
        simconnect.SetDataOnSimObject(PrilaVex.DEFINITIONS.PositionData, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, pos);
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
        // Failures are ignored, and nothing tells the caller whether the observation was applied.
        simconnect.WeatherSetObservation(10, metar);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Raised by ReceiveData for every untyped SimObject reply.
    /// </summary>
    public event EventHandler<FSDataReceived> DataReceived;

    public void PTransmitEvent(PrilaVex.TEvents newEvent, uint data)
    {
      try
      {
        // Sent through group1 with GROUPID_IS_PRIORITY, the same way SetPause sends its events.
        simconnect.TransmitClientEvent(SimConnect.SIMCONNECT_OBJECT_ID_USER, newEvent, data, NotificationGroup.group1, SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY);
      }
      catch
      {
      }
    }

    /// <summary>
    /// data must match the layout of the definition: an int for PushbackWait, a double for each
    /// velocity or rotation, or a RefreshDataStruct.
    /// </summary>
    public void PSetData(PrilaVex.DEFINITION definition, object data)
    {
      try
      {
        simconnect.SetDataOnSimObject(definition, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, data);
      }
      catch
      {
      }
    }

    // Runtime cache: SimVar name → (DEFINITION enum value, data struct registered). One def per unique name.
    private readonly Dictionary<string, int> _writeDefIds = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Dynamic definition ids start at 1100, above the fixed DEFINITION values and the DEFINITIONS
    /// traffic ids (1000 to 1002), which share SimConnect's id space.
    /// </summary>
    private int _nextWriteDefId = 1100; // above static DEFINITION range

    /// <summary>
    /// The first write of a name defines it: the first call takes id 1100, the next new name 1101,
    /// and later writes reuse the stored id. The unit is fixed by the first call for each name, and
    /// errors are ignored.
    /// </summary>
    public void WriteSimVar(string simVarName, string unit, double value)
    {
      if (simconnect == null) return;

      try
      {
        if (!_writeDefIds.TryGetValue(simVarName, out var defId))
        {
          defId = _nextWriteDefId++;
          simconnect.AddToDataDefinition((DEFINITION)defId, simVarName, unit, SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
          simconnect.RegisterDataDefineStruct<DoubleData>((DEFINITION)defId);
          _writeDefIds[simVarName] = defId;
        }

        simconnect.SetDataOnSimObject((DEFINITION)defId, SimConnect.SIMCONNECT_OBJECT_ID_USER, SIMCONNECT_DATA_SET_FLAG.DEFAULT, new DoubleData { Value = value });
      }
      catch
      {
      }
    }

    protected virtual void OnDataReceived(FSDataReceived e)
    {
      DataReceived?.Invoke(this, e);
    }

    /// <summary>
    /// Wraps the request id and the raw reply so DataReceived subscribers can select the data by
    /// id.
    /// </summary>
    public void ReceiveData(DATA_REQUESTS request, object data)
    {
      var fsData = new FSDataReceived(request, data);
      OnDataReceived(fsData);
    }

    public void SetStandardPause(bool isPaused)
    {
    }

    public void SetActivePause(bool isPaused)
    {
    }

    public void WriteXPDataref(string datarefPath, int value)
    {
    }

    public void WriteFSUIPC_FailureFlaps(bool active)
    {
    }

    /// <summary>
    /// The file is named by the local date and opened relative to the current working directory.
    /// Each entry holds a timestamp, the function label, the message and the stack trace.
    /// </summary>
    private void ErrorLog(string function, Exception ex)
    {
      string logname = "scLog_" + DateTime.Now.ToString("yyMMdd") + ".txt";
      File.AppendAllText(logname, $"{DateTime.Now.ToString("dd/MM/yy HH:mm:ss")}\t{function}\t{ex.Message}\r\n{ex.StackTrace}\r\n");
    }

  }
}
