/*
 * Tracks the SimConnect link and polls registered event checkers. Instance creates one shared
 * object and runs Init on every call, but the static m_Initiated flag lets Init build the lists,
 * register the connect, disconnect and exception callbacks and create the cockpit, fuel and engine
 * processors only once. That holds until Disconnect clears the flag and the instance. A connection
 * moves the plugin to the connected state, while a disconnect or any SimConnect exception moves it
 * to the recovery state. GetEvents runs each added checker in order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;
using ProFlightPlugin.FlightEvents;
using ProFlightPlugin.MSSimConnect;

namespace ProFlightPlugin.MSSimConnect {
    class SimConnectEventProcessor {
        /// <summary>
        /// Static, so it gates Init for the shared instance; Disconnect resets it to false.
        /// </summary>
        static bool m_Initiated = false;
        SimConnectCockpitProcessor CockpitProcessor;
        SimConnectFuelProcessor FuelProcessor;
        SimConnectEngineProcessor EngineProcessor;
        private static SimConnectEventProcessor m_Instance;
        List<EventChecker> m_EventCheckerList;
        List<EventCheckerHandler> m_EventCheckerHandler;

        /// <summary>
        /// Does work only after Disconnect has cleared m_Initiated; otherwise Init returns at once.
        /// </summary>
        public void ReInit() {
            Init(); 
        }

        private void Init() {
            if (!m_Initiated) {
                m_Initiated = true;
                m_EventCheckerList = new List<EventChecker>();
                m_EventCheckerHandler = new List<EventCheckerHandler>();
                SimConnectFlightPlugin.Instance().RegisterStatusFunctors(OnConnected, OnDisconnected, OnException);
                CockpitProcessor = new SimConnectCockpitProcessor();
                FuelProcessor = new SimConnectFuelProcessor();
                EngineProcessor = new SimConnectEngineProcessor();
            }
        }

        public static SimConnectEventProcessor Instance() {
            if (m_Instance == null) {
                m_Instance = new SimConnectEventProcessor();
            }
            m_Instance.Init();
            return m_Instance;
        }

        private void OnConnected(SimConnect sender, SIMCONNECT_RECV_OPEN data) {
            SimConnectFlightPlugin.Instance().ChangeState(FlightSimConnectedState.Instance());
            EventLogger.Instance().Write("Connected");
        }

        private void OnDisconnected(SimConnect sender, SIMCONNECT_RECV data) {
            SimConnectFlightPlugin.Instance().ChangeState(FlightSimRecoveryState.Instance());
        }

        private void OnException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data) {

            EventLogger.Instance().Write(data + " ");

            // CheckErrors shows a modal dialog, so the switch to the recovery state waits until
            // the user dismisses it.
            CheckErrors(data.dwException);

            SimConnectFlightPlugin.Instance().ChangeState(FlightSimRecoveryState.Instance());
        }

        /// <summary>
        /// Does nothing before Init or after Disconnect, because m_Initiated is checked before the
        /// list is touched.
        /// </summary>
        public void GetEvents() {
            if (m_Initiated) {
                foreach (var processor in m_EventCheckerList) {
                    processor();
                }
            }
        }

        /// <summary>
        /// Members take values from 0 upward in declaration order, so casting the received code
        /// relies on this order; a code past the last member prints as its number.
        /// </summary>
        enum SIMCONNECT_EXCEPTION {
            SIMCONNECT_EXCEPTION_NONE,
            SIMCONNECT_EXCEPTION_ERROR,
            SIMCONNECT_EXCEPTION_SIZE_MISMATCH,
            SIMCONNECT_EXCEPTION_UNRECOGNIZED_ID,
            SIMCONNECT_EXCEPTION_UNOPENED,
            SIMCONNECT_EXCEPTION_VERSION_MISMATCH,
            SIMCONNECT_EXCEPTION_TOO_MANY_GROUPS,
            SIMCONNECT_EXCEPTION_NAME_UNRECOGNIZED,
            SIMCONNECT_EXCEPTION_TOO_MANY_EVENT_NAMES,
            SIMCONNECT_EXCEPTION_EVENT_ID_DUPLICATE,
            SIMCONNECT_EXCEPTION_TOO_MANY_MAPS,
            SIMCONNECT_EXCEPTION_TOO_MANY_OBJECTS,
            SIMCONNECT_EXCEPTION_TOO_MANY_REQUESTS,
            SIMCONNECT_EXCEPTION_WEATHER_INVALID_PORT,
            SIMCONNECT_EXCEPTION_WEATHER_INVALID_METAR,
            SIMCONNECT_EXCEPTION_WEATHER_UNABLE_TO_GET_OBSERVATION,
            SIMCONNECT_EXCEPTION_WEATHER_UNABLE_TO_CREATE_STATION,
            SIMCONNECT_EXCEPTION_WEATHER_UNABLE_TO_REMOVE_STATION,
            SIMCONNECT_EXCEPTION_INVALID_DATA_TYPE,
            SIMCONNECT_EXCEPTION_INVALID_DATA_SIZE,
            SIMCONNECT_EXCEPTION_DATA_ERROR,
            SIMCONNECT_EXCEPTION_INVALID_ARRAY,
            SIMCONNECT_EXCEPTION_CREATE_OBJECT_FAILED,
            SIMCONNECT_EXCEPTION_LOAD_FLIGHTPLAN_FAILED,
            SIMCONNECT_EXCEPTION_OPERATION_INVALID_FOR_OJBECT_TYPE,
            SIMCONNECT_EXCEPTION_ILLEGAL_OPERATION,
            SIMCONNECT_EXCEPTION_ALREADY_SUBSCRIBED,
            SIMCONNECT_EXCEPTION_INVALID_ENUM,
            SIMCONNECT_EXCEPTION_DEFINITION_ERROR,
            SIMCONNECT_EXCEPTION_DUPLICATE_ID,
            SIMCONNECT_EXCEPTION_DATUM_ID,
            SIMCONNECT_EXCEPTION_OUT_OF_BOUNDS,

        }
        /// <summary>
        /// Always returns true, and OnException ignores the result.
        /// </summary>
        private static bool CheckErrors(uint error) {
            SIMCONNECT_EXCEPTION exception = (SIMCONNECT_EXCEPTION)error;
            ProFlightPlugin.FlightEvents.EventLogger.Instance().Write(exception + "\n");
            MessageBox.Show("Exception thrown in ProFlightPlugin, by SimConnect. Error Message: " + exception, "Exception in ProFlightPlugin", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return true;
        }
        /// <summary>
        /// Delegates compare equal when they name the same method on the same target, so adding the
        /// same handler twice returns false and skips registration with the plugin. Handlers go to
        /// the plugin, while checkers go only to the poll list.
        /// </summary>
        public bool AddProcessor(EventCheckerHandler fn) {
            if (!m_EventCheckerHandler.Contains(fn)) {
                m_EventCheckerHandler.Add(fn);
                ProFlightPlugin.MSSimConnect.SimConnectFlightPlugin.Instance().AddEventHandler(fn);
                return true;
            }

            return false;
        }

        public bool AddProcessor(EventChecker fn) {
            if (!m_EventCheckerList.Contains(fn)) {
                m_EventCheckerList.Add(fn);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the shared instance and the flag so the next Instance call builds and registers
        /// everything again; the lists on this object become null.
        /// </summary>
        public void Disconnect() {
            if (m_Instance != null) {
                m_EventCheckerList = null;
                m_EventCheckerHandler = null;
                CockpitProcessor = null;
                FuelProcessor = null;
                EngineProcessor = null;
                m_Instance = null;
                m_Initiated = false;
            }
        }
    }
}
