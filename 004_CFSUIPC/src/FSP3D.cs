/*
 * Connects to the simulator through an FSUIPCData link and exposes it through
 * IBaseSimConnectWrapper. Connect opens the link and starts a one-second timer. On each tick the
 * handler reconnects if needed, raises events when the state changes (stopped, crashed, slew,
 * plane changed, paused), and copies the link's readings into the shared SimData returned by
 * Current. The write methods pass values back through the same link, and X-Plane dataref writes
 * use a UDP client. Most members use _fsuipc, which stays null until Connect runs, so Connect must
 * come first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrilaVex;
using CCalsario;
using GeoCoordinatePortable;

namespace CFSUIPC
{
    public class FSP3D : IBaseSimConnectWrapper
    {
        /// <summary>
        /// The shared snapshot that each tick fills in; callers read it through Current.
        /// </summary>
        SimData _curData;
        private const int TIMER_MS = 1000;
        /// <summary>
        /// Created by each Connect call; before that, members that use it without a null check
        /// throw.
        /// </summary>
        private FSUIPCData _fsuipc = null;
        private System.Timers.Timer _timer;

        /// <summary>
        /// Starts false, so the first connected tick only records true and raises no event.
        /// </summary>
        private bool _lastConnectionStatus = false;
        private static int COUNT = 0;
        private int _count = 0;
        /// <summary>
        /// Latch that limits the Crashed event to once per crash; it is cleared when the link no
        /// longer reports a crash.
        /// </summary>
        private bool _isCrashed = false;
        /// <summary>
        /// Root folder of the simulator install; GetRealAircraftName searches its
        /// SimObjects\Airplanes folder for the aircraft's .air file.
        /// </summary>
        private string _SimFolder = "";
        private bool isFirstData = true;
        /// <summary>
        /// Last Paused value seen; starting at 0 means a sim that is already paused on the first
        /// tick raises Paused.
        /// </summary>
        private short pauseState = 0;
        /// <summary>
        /// Created in Connect only when the constructor's sim type is X-Plane, so WriteXPDataref
        /// does nothing otherwise.
        /// </summary>
        private XPlaneUdpClient? _xpUdp;

        public event EventHandler<FSEventArgs> RaiseFSEvent;

        public FSP3D(SimType type)
        {
            _curData = new SimData(type);
        }

        public SimData Current
        {
            get
            {
                return _curData;
            }
        }

        public void SetSimFolder(string folder)
        {
            _SimFolder = folder;
        }


        /// <summary>
        /// Sets PlaneAirData, the aircraft name and the ICAO code. On non-X-Plane sims it points
        /// PlaneAirData at the aircraft.cfg beside the first matching .air file. On X-Plane
        /// PlaneAirData is already the aircraft file. The name is read from it and written back
        /// into _fsuipc.AircraftName, so the next tick's name check matches and no further change
        /// is detected.
        /// </summary>
        public void GetRealAircraftName()
        {
            try
            {
                if (_curData.simType != SimType.XPlane)
                {
                    // The aircraft.cfg beside the found .air file gives the editor.
                    string[] airFiles = Directory.GetFiles(_SimFolder + "\\SimObjects\\Airplanes", _fsuipc.AircraftAIRFile + ".air", SearchOption.AllDirectories);
                    // With no match, PlaneAirData keeps its previous value.
                    if (airFiles.Length > 0)
                        _curData.PlaneAirData = Path.Combine(Path.GetDirectoryName(airFiles[0]), "aircraft.cfg");
                }
                else
                {
                    if (File.Exists(_curData.PlaneAirData))
                    {
                        _curData.Sim.PlaneName = _fsuipc.SearchValueInACF("P acf/_name");
                        _fsuipc.AircraftName = _curData.Sim.PlaneName;
                    }

                    // AircraftName2 becomes the upper-cased name of the folder that holds the
                    // aircraft file.
                    _curData.AircraftName2 = Path.GetFileName(Path.GetDirectoryName(_curData.PlaneAirData)).ToUpper();
                }
            }
            catch (Exception ex)
            {

            }

            // This call is outside the try, so any exception here reaches the timer handler.
            _curData.PlaneIcao = _fsuipc.SearchValueInACF("P acf/_ICAO");
        }

        /// <summary>
        /// Returns "OK" only when FSUIPCData.Connect returns true, and "KO" on a failed connect or
        /// any exception.
        /// </summary>
        public string Connect()
        {
            var result = "KO";

            try
            {
                if (_curData == null)
                {
                    _curData = new SimData(SimType.None);
                }

                _fsuipc = new FSUIPCData();
                if (_fsuipc.Connect())
                {


                    _timer = new System.Timers.Timer(TIMER_MS);
                    _timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);
                    _timer.Start();

                    // The sim type here is still the one given to the constructor, because the
                    // timer has not yet detected it.
                    if (_curData?.simType == SimType.XPlane)
                    {
                        // The UDP client targets the local machine on port 49000.
                        _xpUdp = new XPlaneUdpClient("127.0.0.1", 49000);
                    }

                    result = "OK";
                }



            }
            catch (Exception ex)
            {
               
            }

            return result;
        }

        public void Disconnect()
        {
            if (_timer != null)
            {
                // Removing a new delegate instance still unhooks the handler, because delegates
                // compare equal by target and method.
                _timer.Elapsed -= new System.Timers.ElapsedEventHandler(_timer_Elapsed);
                _timer.Stop();
                _timer = null;
            }
            try
            {
                // Before any Connect _fsuipc is null; the NullReferenceException this throws is
                // swallowed.
                _fsuipc.Disconnect();
            }
            catch (Exception)
            {

            }
            _xpUdp?.Dispose();
            _xpUdp = null;
        }

        /// <summary>
        /// The polling loop, run once per timer tick.
        /// </summary>
        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {

            if (!_fsuipc.IsConnected)
            {
                try
                {
                    _fsuipc.Connect();
                }
                catch (Exception)
                {

                }
            }

            // Only the transition to disconnected raises an event, so SimStopped fires once
            // per loss rather than every second.
            if (_lastConnectionStatus != _fsuipc.IsConnected)
            {
                if (!_fsuipc.IsConnected)
                {
                    RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.SimStopped));
                }
                _lastConnectionStatus = _fsuipc.IsConnected;

            }

            if (!_fsuipc.IsConnected)
            {
                return;
            }
            // Refreshes the link's readings; every property read below comes from this snapshot.
            _fsuipc.GetAircraftStatusFromSim();
            if (_fsuipc.HasCrashed)
            {
                if (_isCrashed == false)
                {
                    _isCrashed = true;
                    RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Crashed));
                    // The first crash tick stops here. Later ticks that still report a crash skip
                    // this block, carry on, and set CrashFlag.
                    return;
                }
            }
            else
            {
                _isCrashed = false;
            }
            if (_fsuipc.Slew)
            {
                // Unlike crash, slew has no latch, so this event fires on every tick while slewing
                // is on.
                RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Slew));
            }
            // Payload stations load lazily while the list is empty. For example, three stations
            // give a PayloadWeights array of three, each holding its station's Value.
            if (_curData.Payloads.Count < 1)
            {
                _curData.Payloads = _fsuipc.GetPayloadsFromSim();

                if (_curData.Payloads.Count > 0)
                {
                    _curData.PayloadWeights = new double[_curData.Payloads.Count];
                    for (var i = 0; i < _curData.Payloads.Count; i++)
                    {
                        _curData.PayloadWeights[i] = _curData.Payloads[i].Value;
                    }
                }
            }

            // A non-empty XUIPC version means X-Plane. Otherwise version 8 maps to FSX and 10 to
            // FS2020, and any other version leaves simType unchanged.
            if (!string.IsNullOrEmpty(_fsuipc.XUIPCVersion))
            {
                _curData.simType = SimType.XPlane;
            }
            else
            {
                if (_fsuipc.SimulatorVersion == 8 && string.IsNullOrEmpty(_fsuipc.XUIPCVersion))
                {
                    _curData.simType = SimType.FSX;
                }
                else if (_fsuipc.SimulatorVersion == 10 && string.IsNullOrEmpty(_fsuipc.XUIPCVersion))
                {
                    _curData.simType = SimType.FS2020;
                }
            }

            _curData.Plane.FlapPercent = _fsuipc.FlapsLevel;
            _curData.Plane.FuelTotalQuantity = _fsuipc.FuelTotalGallons;
            // A gear short of fully down (below 1) is reported as 0.
            if (_fsuipc.GearPercent < 1)
            {
                // For example, a reading of 0.6 is stored as 0.
                _fsuipc.GearPercent = 0;
            }
            _curData.Plane.GearPercent = _fsuipc.GearPercent;
            _curData.Sim.isGearRetractable = _fsuipc.isGearRetractable;
            _curData.Plane.GroundVelocity = _fsuipc.GroundSpeedKnots;
            _curData.Plane.IAS = _fsuipc.AirspeedKnots;
            _curData.Plane.OverspeedWarning = _fsuipc.OverspeedWarning;
            _curData.Plane.ParkingBrake = _fsuipc.ParkingBrake;
            _curData.Plane.PlaneAltAboveGround = _fsuipc.Agl;
            _curData.Plane.PlaneAltitude = _fsuipc.Altitude;
            _curData.Plane.PlaneBankDegrees = _fsuipc.Bank;
            _curData.Plane.PlaneHeadingDegreesTrue = _fsuipc.Compass;
            _curData.Plane.PlaneLatitude = _fsuipc.Latitude;
            _curData.Plane.PlaneLongitude = _fsuipc.Longitude;
            _curData.Plane.PlanePitchDegrees = _fsuipc.Pitch;
            _curData.Plane.StallWarning = _fsuipc.StallWarning;
            _curData.Plane.Tas = _fsuipc.TrueAirspeed;
            _curData.Plane.Vs = _fsuipc.VerticalSpeed;
            _curData.Plane.AmbientWindVelocity = _fsuipc.WindSpeed;
            _curData.Plane.AmbientWindDirection = _fsuipc.WindDirection;
            // Pressure is in millibars, kept as such for the sea level pressure and turned into inHg
            // (times 0.02953) for the ambient pressure; e.g. 1013.25 gives 29.92.
            _curData.Plane.SeaLevelPressure = _fsuipc.Pressure;
            _curData.Plane.QNHSet = _fsuipc.KohlsmanMb;
            _curData.Plane.AmbientPressure = _fsuipc.Pressure * 0.02953;
            if (_fsuipc.HasCrashed)
            {
                _curData.Sim.CrashFlag = 1;
            }

            _curData.Sim.FuelTotalQuantityWeight = _fsuipc.FuelTotalWeight;
            _curData.Sim.TotalWeight = _fsuipc.LoadedWeight;
            // Both MaxGForce and MinGForce take the current reading, not a running extreme.
            _curData.Sim.MaxGForce = _fsuipc.GForce;
            _curData.Sim.MaxGrossWeight = _fsuipc.MaximumGrossWeight;
            _curData.Sim.MinGForce = _fsuipc.GForce;
            _curData.Sim.PayloadStationCount = _curData.Payloads.Count;

            // Copies the on-ground flag as is.
            if (_fsuipc.PlaneOnGround)
            {
                _curData.Sim.SimOnGround = true;
            }
            else
            {
                _curData.Sim.SimOnGround = false;
            }

            _curData.Sim.SimulationRate = _fsuipc.SimulationRate;

            _curData.SimulatorVersion = _fsuipc.SimulatorVersion;

            if (_curData.simType == SimType.XPlane && _curData.SimulatorVersion == 8)
            {
                // X-Plane's version 8 is stored as 11.
                _curData.SimulatorVersion = 11;
            }

            // A name that differs from the link's aircraft name counts as a plane change. Only the
            // non-X-Plane branch raises PlaneChanged.
            if (_curData.Sim.PlaneName != _fsuipc.AircraftName)
            {
                if (_curData.simType == SimType.XPlane)
                {
                    _curData.PlaneAirPath = Path.GetDirectoryName(_fsuipc.AircraftAIRFile);
                    _curData.PlaneAirData = _fsuipc.AircraftAIRFile;
                    GetRealAircraftName();
                    // If the aircraft file gave no name, the link's name is used instead.
                    if (String.IsNullOrEmpty(_curData.Sim.PlaneName))
                    {
                        _curData.Sim.PlaneName = _fsuipc.AircraftName;
                    }

                    _curData.isFullLoaded = true;

                }
                else
                {
                    _curData.Sim.PlaneName = _fsuipc.AircraftName;
                    _curData.AircraftName2 = _curData.Sim.PlaneName;

                    GetRealAircraftName();

                    _curData.PlaneEditor = GetPlaneEditor();


                    RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.PlaneChanged, _curData.Sim.PlaneName));
                    _curData.isFullLoaded = true;
                }

                // PayloadWeights is cleared first, so it stays null when the new aircraft has no
                // stations.
                _curData.Payloads = new List<Cpayload>();
                _curData.PayloadWeights = null;
                _curData.Payloads = _fsuipc.GetPayloadsFromSim();

                if (_curData.Payloads.Count > 0)
                {
                    _curData.PayloadWeights = new double[_curData.Payloads.Count];
                    for (var i = 0; i < _curData.Payloads.Count; i++)
                    {
                        _curData.PayloadWeights[i] = _curData.Payloads[i].Value;
                    }
                }
            }

            // The transponder arrives as a string of decimal digits and is parsed as such; for
            // example "7000" gives 7000.
            _curData.NavCom.Transponder = uint.Parse(_fsuipc.Transponder);
            _curData.Plane.RecipEngFuelFlow1 = _fsuipc.Eng1FF;
            _curData.Plane.RecipEngFuelFlow2 = _fsuipc.Eng2FF;
            _curData.Plane.RecipEngFuelFlow3 = _fsuipc.Eng3FF;
            _curData.Plane.RecipEngFuelFlow4 = _fsuipc.Eng4FF;

            _curData.FuelTotalCapacity = _fsuipc.FuelTotalCapacity;

            _curData.FSZuluTime = _fsuipc.FSZuluTime;

            // Only a change raises an event: 1 raises Paused and any other value raises Unpaused.
            if (_fsuipc.Paused != pauseState)
            {
                pauseState = _fsuipc.Paused;
                if (pauseState == 1)
                {
                    RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Paused));
                }
                else
                {
                    RaiseFSEvent?.Invoke(this, new FSEventArgs(FSEventType.Unpaused));
                }
            }
        }

        /// <summary>
        /// Reads the aircraft.cfg at PlaneAirData and returns the trimmed value of the first key
        /// starting with ui_createdby. It returns an empty string when there is no such key or the
        /// read fails.
        /// </summary>
        public string GetPlaneEditor()
        {
            var planeEditor = "";

            try
            {

                var edited = AircraftCfg.FromFile(this._curData.PlaneAirData).Where(x => x.Key.StartsWith("ui_createdby")).FirstOrDefault();

                if (edited != null)
                {
                    planeEditor = edited.Value.Trim();
                }
            }
            catch
            {

            }
            return planeEditor;
        }

        // Wrap event invocations inside a protected virtual method
        // to allow derived classes to override the event invocation behavior
        protected virtual void OnRaiseCustomEvent(FSEventArgs e)
        {
            RaiseFSEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Returns 0 because there is no SimConnect window message with this connection.
        /// </summary>
        public int GetUserSimConnectWinEvent()
        {

            return 0;
        }

        public void ReceiveSimConnectMessage()
        {

        }

        public void SetWindowHandle(IntPtr _hWnd)
        {

        }

        /// <summary>
        /// Resumes polling without reconnecting; before Connect there is no timer, so this does
        /// nothing.
        /// </summary>
        public void Start()
        {
            _timer?.Start();
        }

        public void Stop()
        {
            _timer?.Stop();
        }

        public void LoadFlight(string file)
        {
            _fsuipc.LoadFlight(file);
        }

        /// <summary>
        /// Does nothing with this connection.
        /// </summary>
        public void TransmitEvent(Enum group, Enum simevent)
        {
        }

        /// <summary>
        /// Reports success without acting, as do SetData, SpawnObject, SetSOWaypoints,
        /// LoadFlightPlan and DespawnLastObject.
        /// </summary>
        public bool LoadWeatherTheme(string theme)
        {
            return true;
        }

        public bool SetData(Enum defid, double dvalue)
        {
            return true;
        }

        /// <summary>
        /// The unit is ignored; only the name and value go to WriteFailureSimVar. On X-Plane
        /// nothing is written.
        /// </summary>
        public void WriteSimVar(string simVarName, string unit, double value)
        {
            if (_curData?.simType == SimType.XPlane)
                return;

            if (_fsuipc != null)
            {
                _fsuipc.WriteFailureSimVar(simVarName, value);
            }
        }
        /// <summary>
        /// Looks up the station by exact name among the payloads loaded by the timer. It returns
        /// "KO" when the name is not found and "KO:" plus the message on an exception.
        /// </summary>
        public string SetPayload(string stationname, double weight)
        {
            var result = "KO";
            try
            {
                Cpayload station = _curData.Payloads.Where(x => x.Name == stationname).FirstOrDefault();
                if (station != null)
                {
                    _fsuipc.WritePayload(station.Number, weight);
                    result = "OK";
                }
            }
            catch (Exception ex)
            {
                result = "KO:" + ex.Message;
            }
            return result;
        }
        public string SetFuel(double volume)
        {
            var result = "KO";
            try
            {
                // Every tank gets the same level: the volume in gallons over the total capacity.
                _fsuipc.WriteFuelLevel(volume / _curData.FuelCapacity());
                result = "OK";
            }
            catch (Exception ex)
            {
                result = "KO:" + ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Passes the time straight to the link; there is no try, so exceptions reach the caller.
        /// </summary>
        public void WriteDateAndTime(DateTime utc)
        {
            _fsuipc.WriteDate(utc);
        }

        /// <summary>
        /// The message type is ignored, and the seconds value is passed on unchanged. A
        /// 200-character message is cut to its first 128 characters.
        /// </summary>
        public void WriteMessage(string message, MessageTypeEnum type, short seconds)
        {
            // Limit message to 128 chars total
            message = message.Substring(0, Math.Min(message.Length, 128));
            _fsuipc.WriteMessage(message, seconds);
        }

        /// <summary>
        /// Halves the rate down or doubles it up, as the SimConnect connectors step it; the module
        /// takes whole rates only, so 1 is the lowest.
        /// </summary>
        public bool SetSimulationRate(bool isMinus)
        {
            bool result = false;
            try
            {
                short rate = _fsuipc.SimulationRate;
                // For example, rate 4 minus gives 2, rate 1 minus gives 0 and is raised to 1, and
                // rate 8 plus gives 16.
                rate = (short)Math.Max(1, isMinus ? rate / 2 : rate * 2);
                _fsuipc.WriteSimulationRate(rate);
                result = true;
            }
            catch (Exception)
            {
            }
            // Returns false when reading or writing the rate throws.
            return result;
        }

        public bool SetSimulationRateNormal()
        {
            var result = false;

            try
            {
                // Resets the rate to 1 whatever it was.
                _fsuipc.WriteSimulationRate(1);
                result = true;
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        public void SetPause(bool isPause)
        {
            try
            {
                // Any exception from the link is swallowed, so the caller gets no sign of failure.
                this._fsuipc.SetPaused(isPause);
            }
            catch { }


        }

        public bool SpawnObject(Object2Spawn obj)
        {
            return true;
        }

        public bool SetSOWaypoints(uint objectid, List<SpawnObjectWaypoint> wpts)
        {
            return true;
        }

        public bool LoadFlightPlan(string fpath)
        {
            return true;
        }

        /// <summary>
        /// Returns true when WritePosition does not throw and false when it does.
        /// </summary>
        public bool MovePlane(GeoCoordinate wp)
        {

            bool result = false;
            try
            {
                _fsuipc.WritePosition(wp);
                result = true;


            }
            catch { }

            return result;
        }

        public bool DespawnLastObject()
        {
            return true;
        }

        public void SetMetar(string metar)
        {
            try
            {
                _fsuipc.SetMetar(metar);
            }
            catch { }
        }

        /// <summary>
        /// Raised by ReceiveData through OnDataReceived.
        /// </summary>
        public event EventHandler<FSDataReceived>? DataReceived;

        /// <summary>
        /// The data argument is ignored; only the control goes to the link, and nothing is sent on
        /// X-Plane.
        /// </summary>
        public void PTransmitEvent(PrilaVex.TEvents newEvent, uint data)
        {
            if (_curData?.simType == SimType.XPlane)
                return;

            if (_fsuipc != null)
            {
                _fsuipc.SendFSControl(newEvent);
            }
        }

        public void PSetData(DEFINITION definition, object data) { }

        // Wrap event invocations inside a protected virtual method
        // to allow derived classes to override the event invocation behavior
        protected virtual void OnDataReceived(FSDataReceived e)
        {

            DataReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Wraps the request and its payload in FSDataReceived and raises DataReceived.
        /// </summary>
        public void ReceiveData(DATA_REQUESTS request, object data)
        {
            FSDataReceived e = new FSDataReceived(request, data);
            this.OnDataReceived(e);
        }

        /// <summary>
        /// Both pause variants do nothing here; SetPause is the one that reaches the link.
        /// </summary>
        public void SetStandardPause(bool isPaused) { }

        public void SetActivePause(bool isPaused) { }

        /// <summary>
        /// Only non-X-Plane sims receive the flaps failure flag through the link.
        /// </summary>
        public void WriteFSUIPC_FailureFlaps(bool active)
        {
            if (_curData?.simType == SimType.XPlane)
                return;

            if (_fsuipc != null)
            {
                _fsuipc.WriteFailureFlaps(active);
            }
        }

        /// <summary>
        /// Writes only on X-Plane, and only when the UDP client was created in Connect.
        /// </summary>
        public void WriteXPDataref(string datarefPath, int value)
        {
            if (_curData?.simType != SimType.XPlane)
                return;

            _xpUdp?.WriteDataRef(datarefPath, value);
        }
    }
}
