/*
 * Turns SimConnect simulation variables into cockpit events. The constructor fills three maps from
 * event code to variable name: switches and lights, radio switches, and partial-panel failures.
 * Each variable is defined as an integer bool whose define ID is the event code itself, and it is
 * requested once. The constructor then registers OnRecvEvent, the request methods and ReceiveData
 * with the base processor. Request methods only ask for data, and every reply returns through
 * ReceiveData, which looks the define ID up in the maps and then falls back to the vacuum and gear
 * cases. A single scratch event, m_CockpitEvent, carries each reply's result.
 */
namespace ProFlightPlugin.MSSimConnect
{
    using System.Collections.Generic;
    using Microsoft.FlightSimulator.SimConnect;

    internal class SimConnectCockpitProcessor : SubSystemProcessor
    {
        /// <summary>
        /// Suction pressure in inHg below which VacuumLow is raised on; a reading of 1.2 is on,
        /// while 1.4 itself is off.
        /// </summary>
        private const double m_VacuumLowLevel = 1.4;
        /// <summary>
        /// Scratch event reused for every reply; ReceiveData clears it at the start and at the end,
        /// so nothing carries over between replies.
        /// </summary>
        private ProFlightPlugin.FlightEvents.SimEvent m_CockpitEvent = new ProFlightPlugin.FlightEvents.SimEvent();
        private Dictionary<EventCode, SimConnectData> CockpitSwitches;
        /// <summary>
        /// The gear up and gear down events are both raised on each gear reply, so the position not
        /// reached is reported off.
        /// </summary>
        private ProFlightPlugin.FlightEvents.SimEvent m_GearUpEvent = new ProFlightPlugin.FlightEvents.SimEvent();
        private ProFlightPlugin.FlightEvents.SimEvent m_GearDownEvent = new ProFlightPlugin.FlightEvents.SimEvent();
        /// <summary>
        /// Raised with the opposite state of the Gps switch each time a Gps reply arrives.
        /// </summary>
        private ProFlightPlugin.FlightEvents.SimEvent m_NavEvent = new ProFlightPlugin.FlightEvents.SimEvent();
        private Dictionary<EventCode, SimConnectData> PanelFailDictionary;
        private Dictionary<EventCode, SimConnectData> RadioSwitches;

        internal SimConnectCockpitProcessor()
        {
            // The maps are filled before any handler is registered, and filling them already
            // defines and requests each variable.
            this.SetupCockpitDictionary();
            this.SetupRadioDictionary();
            this.SetupPanelDictionary();
            SubSystemProcessor.AddProcessor(new EventCheckerHandler(this.OnRecvEvent));
            this.InitProcessors();
            // ReceiveData reads all three maps for every reply, so it is registered after they
            // exist.
            SubSystemProcessor.AddDataEventHandle(new SimConnectFlightPlugin.DataFunctor(this.ReceiveData));
            this.m_GearUpEvent.Code = EventCode.GearUp;
            this.m_GearDownEvent.Code = EventCode.GearDown;
            this.m_NavEvent.Code = EventCode.Nav;
        }

        /// <summary>
        /// The event code serves as both the define ID and the request target, which lets
        /// ReceiveData cast dwDefineID back to an EventCode.
        /// </summary>
        private static void AddData(SimConnectData data)
        {
            SubSystemProcessor.AddToDataDefinition(data.EventID, data.VarStr, "bool", SIMCONNECT_DATATYPE.INT32, 0.0f, 0);
            SubSystemProcessor.GetData(DATA_REQUESTS.Data, data.EventID, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each code may appear only once per map. Two
        /// codes may share a variable name, as the COMM and NAV failure entries do.
        /// </summary>
        private void AddToDataDictionary(EventCode eventCode, string vStr, Dictionary<EventCode, SimConnectData> map)
        {
            SimConnectData item = new SimConnectData(eventCode, "", vStr);
            map.Add(eventCode, new SimConnectData(eventCode, "", vStr));
            AddData(item);
        }

        /// <summary>
        /// Requests every CockpitSwitches entry, including the warnings, autopilot, GPS and parking
        /// brake, not only the lights.
        /// </summary>
        private void CockpitLights()
        {
            foreach (SimConnectData data in this.CockpitSwitches.Values)
            {
                SubSystemProcessor.GetData(DATA_REQUESTS.Data, data.EventID, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
            }
        }

        private void Gear()
        {
            SubSystemProcessor.GetData(DATA_REQUESTS.Data, EventCode.GearTransit, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
        }

        /// <summary>
        /// Any nonzero value counts as on.
        /// </summary>
        private static bool HandleBool(uint value)
        {
            if (value == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the extension fraction: exactly 0.0 turns GearUp on, exactly 1.0 turns GearDown
        /// on, and anything else, such as 0.5 or 0.999, marks the shared event as in transit. Both
        /// end-position events are raised every time.
        /// </summary>
        private void HandleGear(ref ProFlightPlugin.FlightEvents.SimEvent gearTrans, FloatData percent)
        {
            this.m_GearUpEvent.State = false;
            this.m_GearDownEvent.State = false;
            if (0.0 == percent.data)
            {
                this.m_GearUpEvent.State = true;
            }
            else if (1.0 == percent.data)
            {
                this.m_GearDownEvent.State = true;
            }
            else
            {
                gearTrans.State = true;
            }
            this.m_GearUpEvent.RaiseEvent();
            this.m_GearDownEvent.RaiseEvent();
        }

        /// <summary>
        /// Only ever sets the state on; at or above the threshold the state stays as Clear left it.
        /// </summary>
        private static void HandleVacuumLow(ref ProFlightPlugin.FlightEvents.SimEvent e, FloatData floatData)
        {
            if (floatData.data < m_VacuumLowLevel)
            {
                e.State = true;
            }
        }

        /// <summary>
        /// Each FLOAT64 definition is paired with a FloatData registration, so its reply can be
        /// cast to FloatData in ReceiveData. The gear units, percent over 100, match the 0.0 and
        /// 1.0 ends that HandleGear tests.
        /// </summary>
        private void InitProcessors()
        {
            SubSystemProcessor.AddToDataDefinition(EventCode.GearTransit, "GEAR TOTAL PCT EXTENDED", "percent over 100", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, 0);
            SubSystemProcessor.RegisterDataDefineStruct<FloatData>(EventCode.GearTransit);
            SubSystemProcessor.AddProcessor(new EventChecker(this.Gear));
            SubSystemProcessor.AddProcessor(new EventChecker(this.VacuumLow));
            SubSystemProcessor.AddToDataDefinition(EventCode.VacuumLow, "SUCTION PRESSURE", "inHg", SIMCONNECT_DATATYPE.FLOAT64, 0.0f, 0);
            SubSystemProcessor.RegisterDataDefineStruct<FloatData>(EventCode.VacuumLow);
            SubSystemProcessor.AddProcessor(new EventChecker(this.RadioSwitchProcesssor));
            SubSystemProcessor.AddProcessor(new EventChecker(this.PanelFailures));
            SubSystemProcessor.AddProcessor(new EventChecker(this.CockpitLights));
        }

        /// <summary>
        /// A SimConnect event whose ID matches a cockpit switch code triggers a fresh request for
        /// that switch, so the change reaches ReceiveData; other events are ignored.
        /// </summary>
        public void OnRecvEvent(SimConnect sender, SIMCONNECT_RECV_EVENT recEvent)
        {
            SimConnectData data2;
            if (this.CockpitSwitches.TryGetValue((EventCode)recEvent.uEventID, out data2))
            {
                SubSystemProcessor.GetData(DATA_REQUESTS.Data, data2.EventID, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
            }
        }

        /// <summary>
        /// Requests each partial-panel failure flag; the replies go to the panel branch of
        /// ReceiveData, where only a value of 1 counts as failed.
        /// </summary>
        private void PanelFailures()
        {
            foreach (SimConnectData data in this.PanelFailDictionary.Values)
            {
                SubSystemProcessor.GetData(DATA_REQUESTS.Data, data.EventID, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
            }
        }

        /// <summary>
        /// The maps are checked in order: cockpit, radio, then panel failures, followed by the
        /// vacuum and gear define IDs. A define ID found in none of them raises nothing.
        /// </summary>
        private void ReceiveData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
        {
            this.m_CockpitEvent.Clear();
            SimConnectData data2;
            if (this.CockpitSwitches.TryGetValue((EventCode)data.dwDefineID, out data2))
            {
                this.m_CockpitEvent.Code = data2.EventID;
                this.m_CockpitEvent.State = HandleBool((uint)data.dwData[0]);
                EventCode code = this.m_CockpitEvent.Code;
                // The Nav event is raised before the Gps event itself.
                if (code == EventCode.Gps)
                {
                    this.m_NavEvent.State = !this.m_CockpitEvent.State;
                    this.m_NavEvent.RaiseEvent();
                }
                this.m_CockpitEvent.RaiseEvent();
            }
            else if (this.RadioSwitches.TryGetValue((EventCode)data.dwDefineID, out data2))
            {
                this.m_CockpitEvent.Code = data2.EventID;
                this.m_CockpitEvent.State = HandleBool((uint)data.dwData[0]);
                this.m_CockpitEvent.RaiseEvent();
            }
            else if (this.PanelFailDictionary.TryGetValue((EventCode)data.dwDefineID, out data2))
            {
                this.m_CockpitEvent.Code = data2.EventID;
                // Failures need a value of exactly 1; any other value leaves the state as Clear
                // left it.
                if (1 == ((uint)data.dwData[0]))
                {
                    this.m_CockpitEvent.State = true;
                }
                this.m_CockpitEvent.RaiseEvent();
            }
            else
            {
                switch (((EventCode)((int)data.dwDefineID)))
                {
                    case EventCode.VacuumLow:
                        this.m_CockpitEvent.Code = EventCode.VacuumLow;
                        // dwData[0] holds the FloatData registered for this define ID in
                        // InitProcessors.
                        HandleVacuumLow(ref this.m_CockpitEvent, (FloatData)data.dwData[0]);
                        this.m_CockpitEvent.RaiseEvent();
                        break;

                    case EventCode.GearTransit:
                        this.m_CockpitEvent.Code = EventCode.GearTransit;
                        // HandleGear raises the up and down events first; the transit event is
                        // raised after it, here.
                        this.HandleGear(ref this.m_CockpitEvent, (FloatData)data.dwData[0]);
                        this.m_CockpitEvent.RaiseEvent();
                        break;
                }
            }
            this.m_CockpitEvent.Clear();
        }

        /// <summary>
        /// Requests each radio switch; the replies go to the radio branch of ReceiveData.
        /// </summary>
        private void RadioSwitchProcesssor()
        {
            foreach (SimConnectData data in this.RadioSwitches.Values)
            {
                SubSystemProcessor.GetData(DATA_REQUESTS.Data, data.EventID, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
            }
        }

        /// <summary>
        /// Keys serve as define IDs and values hold the SimConnect variable names; each entry is
        /// defined and requested as it is added.
        /// </summary>
        private void SetupCockpitDictionary()
        {
            this.CockpitSwitches = new Dictionary<EventCode, SimConnectData>();
            this.AddToDataDictionary(EventCode.PitotHeat, "PITOT HEAT", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.MasterAutopilot, "AUTOPILOT MASTER", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.Gps, "GPS DRIVES NAV1", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.StallWarning, "STALL WARNING", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.OverspeedWarning, "OVERSPEED WARNING", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.DoorOpenWarning, "CANOPY OPEN", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.ParkingBrake, "BRAKE PARKING INDICATOR", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.BeaconLights, "LIGHT BEACON", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.TaxiLights, "LIGHT TAXI", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.LogoLights, "LIGHT LOGO", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.RecognitionLights, "LIGHT RECOGNITION", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.WingLights, "LIGHT WING", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.NavigationLights, "LIGHT NAV", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.CabinLights, "LIGHT CABIN", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.StrobeLights, "LIGHT STROBE", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.InstrumentLights, "LIGHT PANEL", this.CockpitSwitches);
            this.AddToDataDictionary(EventCode.LandingLights, "LIGHT LANDING", this.CockpitSwitches);
        }

        /// <summary>
        /// Both COMM failure codes read the same variable, as do both NAV failure codes, so each
        /// pair reports one shared reading.
        /// </summary>
        private void SetupPanelDictionary()
        {
            this.PanelFailDictionary = new Dictionary<EventCode, SimConnectData>();
            this.AddToDataDictionary(EventCode.FailAdf, "PARTIAL PANEL ADF", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailAsi, "PARTIAL PANEL AIRSPEED", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailAltimeter, "PARTIAL PANEL ALTIMETER", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailAttitude, "PARTIAL PANEL ATTITUDE", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailCom1Radio, "PARTIAL PANEL COMM", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailCom2Radio, "PARTIAL PANEL COMM", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailCompass, "PARTIAL PANEL COMPASS", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailElectric, "PARTIAL PANEL AVIONICS", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailEngine, "PARTIAL PANEL ENGINE", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailFuelIndicators, "PARTIAL PANEL FUEL INDICATOR", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailHeadingIndicator, "PARTIAL PANEL HEADING", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailVsi, "PARTIAL PANEL VERTICAL VELOCITY", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailTransponder, "PARTIAL PANEL TRANSPONDER", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailNav1, "PARTIAL PANEL NAV", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailNav2, "PARTIAL PANEL NAV", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailPitot, "PARTIAL PANEL PITOT", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailTurnCoordinator, "PARTIAL PANEL TURN COORDINATOR", this.PanelFailDictionary);
            this.AddToDataDictionary(EventCode.FailVacuum, "PARTIAL PANEL VACUUM", this.PanelFailDictionary);
        }

        /// <summary>
        /// Radio selector switches, each read as an integer bool.
        /// </summary>
        private void SetupRadioDictionary()
        {
            this.RadioSwitches = new Dictionary<EventCode, SimConnectData>();
            this.AddToDataDictionary(EventCode.Nav1, "NAV SOUND:1", this.RadioSwitches);
            this.AddToDataDictionary(EventCode.Nav2, "NAV SOUND:2", this.RadioSwitches);
            this.AddToDataDictionary(EventCode.Dme, "DME SOUND", this.RadioSwitches);
            this.AddToDataDictionary(EventCode.Adf1, "ADF SOUND", this.RadioSwitches);
            this.AddToDataDictionary(EventCode.Marker, "MARKER SOUND", this.RadioSwitches);
            this.AddToDataDictionary(EventCode.Com1, "COM TRANSMIT:1", this.RadioSwitches);
            this.AddToDataDictionary(EventCode.Com2, "COM TRANSMIT:2", this.RadioSwitches);
            this.AddToDataDictionary(EventCode.ComBoth, "COM RECIEVE ALL", this.RadioSwitches);
        }

        /// <summary>
        /// Only requests the reading; the VacuumLow case of ReceiveData compares it with
        /// m_VacuumLowLevel.
        /// </summary>
        private void VacuumLow()
        {
            SubSystemProcessor.GetData(DATA_REQUESTS.Data, EventCode.VacuumLow, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
        }
    }
}
