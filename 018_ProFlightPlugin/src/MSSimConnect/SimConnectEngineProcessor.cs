/*
 * Watches the health of up to four engines on the user aircraft through SimConnect and raises
 * events only when a condition starts or ends. A processor registered at construction requests the
 * engine count; ReceiveData handles that reply by resetting all tracked events if the count
 * changed, then requests one EngineData block per engine. Each block runs through CheckEngine,
 * whose checks compare readings against fixed thresholds. m_EngineState lists the codes currently
 * active, and RaiseEvent fires only on a change into or out of that list. After each per-engine
 * check, an aggregate code is active while any of its four per-engine codes is.
 */
using Microsoft.FlightSimulator.SimConnect;
using ProFlightPlugin.FlightEvents;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ProFlightPlugin.MSSimConnect
{
    class SimConnectEngineProcessor : SubSystemProcessor
    {
        /// <summary>
        /// The received block is cast to this struct, so field order, types and packing must match
        /// the order and types of the AddToDataDefinition calls in Engines.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        internal struct EngineData
        {
            public int engType;
            public double oilPressure;
            public double oilTemp;
            public double fuelPressure;
            public int failure;
            public int engineFire;
            public int N2Rpm;
        };

        /// <summary>
        /// Limits, in the units requested: fuel pressure below 5 psi and oil pressure below 25 psi
        /// count as low, oil temperature above 115 Celsius counts as high.
        /// </summary>
        private const int m_FuelPressure = 5;
        private const int m_OilPressure = 25;
        private const int m_OilTemp = 115;
        private const int m_HeloRotorLowRpm = 90;
        /// <summary>
        /// Starts at 0, so the first count reply that is not zero causes a reset before polling.
        /// </summary>
        private int m_NumberOfEngines;
        /// <summary>
        /// Shared by every check except fuel pressure; each user clears it and sets Code and State
        /// before raising, and CheckGlobalEngineState overwrites it, so a per-engine event must be
        /// raised before the aggregate check.
        /// </summary>
        private SimEvent m_EngineEvent = new SimEvent();
        private SimEvent m_FuelPressureEvent = new SimEvent();
        /// <summary>
        /// Codes currently active; RaiseEvent adds and removes entries, and the aggregate checks
        /// read them.
        /// </summary>
        private List<EventCode> m_EngineState;
        internal SimConnectEngineProcessor ()
        {
            m_EngineState = new List<EventCode> ();
            InitProcessors ();
            AddDataEventHandle (ReceiveData);
        }

        private void InitProcessors ()
        {
            // Each engine gets its own definition keyed by its failure code, so the define id of a
            // reply tells which engine the block belongs to.
            Engines (1, EventCode.EngineFailure1);
            Engines (2, EventCode.EngineFailure2);
            Engines (3, EventCode.EngineFailure3);
            Engines (4, EventCode.EngineFailure4);
            // The count uses the aggregate EngineFailure code as its definition id, which lets
            // ReceiveData tell the count reply apart from engine blocks.
            AddToDataDefinition (EventCode.EngineFailure, "NUMBER OF ENGINES",  "Number",                       SIMCONNECT_DATATYPE.INT32,   0.0f, 0u);
            AddProcessor (CheckNumberOfEngines);
        }

        private static void Engines (int index, EventCode eCode)
        {
            // Unlike the other variables, ENGINE TYPE has no engine index suffix.
            AddToDataDefinition (eCode, "ENGINE TYPE", "Enum", SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);
            AddToDataDefinition (eCode, "GENERAL ENG OIL PRESSURE:" + index, "Psi",                    SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
            AddToDataDefinition (eCode, "GENERAL ENG OIL TEMPERATURE:" + index, "Celsius",                 SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
            AddToDataDefinition (eCode, "GENERAL ENG FUEL PRESSURE:" + index, "Psi",                    SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
            AddToDataDefinition (eCode, "GENERAL ENG FAILED:" + index, "Bool",                SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);
            AddToDataDefinition (eCode, "ENG ON FIRE:" + index, "Bool",                       SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);
            AddToDataDefinition (eCode, "ENG N2 RPM:" + index, "Percent",                              SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);
            RegisterDataDefineStruct<EngineData>(eCode);
        }

        private void CheckNumberOfEngines ()
        {
            // The reply comes back through ReceiveData under EventCode.EngineFailure.
            GetData (DATA_REQUESTS.Data, EventCode.EngineFailure, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
        }

        private void ReceiveData (SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
        {
            EventCode eCode = (EventCode)((SIMCONNECT_RECV_SIMOBJECT_DATA)data).dwDefineID;
            switch (eCode)
            {

                case EventCode.EngineFailure:
                    // Example: the count was 4 and now reads 2; every active engine event is
                    // raised as ended, the count becomes 2, and only engines 1 and 2 are
                    // requested.
                    int numberOfEngines = (int)(uint)((SIMCONNECT_RECV_SIMOBJECT_DATA)data).dwData[0];
                    if (numberOfEngines != m_NumberOfEngines)
                    {
                        ResetAllEngineEvents ();
                        m_NumberOfEngines = numberOfEngines;
                    }
                    // Every count reply triggers fresh requests for each engine, so engine data
                    // refreshes at the rate of the count processor.
                    for (int i = 0; i < m_NumberOfEngines; i++)
                    {
                        PollEngine(i+1);
                    }
                    break;
                case EventCode.EngineFailure1:
                    // The first data element holds the whole block, cast to EngineData.
                    CheckEngine((EngineData)((SIMCONNECT_RECV_SIMOBJECT_DATA)data).dwData[0], eCode);
                    break;
                case EventCode.EngineFailure2:
                    CheckEngine((EngineData)((SIMCONNECT_RECV_SIMOBJECT_DATA)data).dwData[0], eCode);
                    break;
                case EventCode.EngineFailure3:
                    CheckEngine((EngineData)((SIMCONNECT_RECV_SIMOBJECT_DATA)data).dwData[0], eCode);
                    break;
                case EventCode.EngineFailure4:
                    CheckEngine((EngineData)((SIMCONNECT_RECV_SIMOBJECT_DATA)data).dwData[0], eCode);
                    break;
            }
        }

        private void CheckEngine (EngineData engineData, EventCode ident)
        {
            EngineFail (engineData.failure, ident);
            EngineFire (engineData.engineFire, ident);
            HighOilTemp (engineData.oilTemp, ident);
            LowOilPressure (engineData.oilPressure, ident);
            LowFuelPressure (engineData.fuelPressure, ident);
            // Only an engine type of 3 reaches LowRpm, which raises no event.
            if (3 == engineData.engType)
            {
                LowRpm (engineData.N2Rpm, ident);
            }
        }



        private static void LowRpm (int p, EventCode ident)
        {
            Console.WriteLine ("Heli - Low RPM not implimented");
        }

        /// <summary>
        /// Uses its own SimEvent rather than m_EngineEvent. Example: 3.2 psi on engine 1 sets State
        /// true, so EngineLowFuelPressure1 is added and raised; a later 3.0 raises nothing; 6.0
        /// leaves State false, so the code is removed and raised as ended.
        /// </summary>
        private void LowFuelPressure (double p, EventCode ident)
        {
            m_FuelPressureEvent.Clear ();
            // Strictly below, so exactly 5 psi is not low.
            if (p < m_FuelPressure)
                m_FuelPressureEvent.State = true;

            // Maps the engine's failure code to the matching per-engine low fuel pressure code.
            switch (ident)
            {
                case EventCode.EngineFailure1:
                    m_FuelPressureEvent.Code = EventCode.EngineLowFuelPressure1;
                    break;
                case EventCode.EngineFailure2:
                    m_FuelPressureEvent.Code = EventCode.EngineLowFuelPressure2;
                    break;
                case EventCode.EngineFailure3:
                    m_FuelPressureEvent.Code = EventCode.EngineLowFuelPressure3;
                    break;
                case EventCode.EngineFailure4:
                    m_FuelPressureEvent.Code = EventCode.EngineLowFuelPressure4;
                    break;
            }

            RaiseEvent (m_FuelPressureEvent);
            // Runs after the per-engine event so the aggregate sees the updated m_EngineState.
            CheckGlobalEngineState(EventCode.EngineLowFuelPressure,
                EventCode.EngineLowFuelPressure1,
                EventCode.EngineLowFuelPressure2,
                EventCode.EngineLowFuelPressure3,
                EventCode.EngineLowFuelPressure4);
        }

        private void LowOilPressure (double p, EventCode ident)
        {
            m_EngineEvent.Clear ();
            // Strictly below, so exactly 25 psi is not low.
            if (p < m_OilPressure)
                m_EngineEvent.State = true;

            switch (ident)
            {
                case EventCode.EngineFailure1:
                    m_EngineEvent.Code = EventCode.EngineLowOilPressure1;
                    break;
                case EventCode.EngineFailure2:
                    m_EngineEvent.Code = EventCode.EngineLowOilPressure2;
                    break;
                case EventCode.EngineFailure3:
                    m_EngineEvent.Code = EventCode.EngineLowOilPressure3;
                    break;
                case EventCode.EngineFailure4:
                    m_EngineEvent.Code = EventCode.EngineLowOilPressure4;
                    break;
            }

            RaiseEvent (m_EngineEvent);
            CheckGlobalEngineState(EventCode.EngineLowOilPressure,
                EventCode.EngineLowOilPressure1,
                EventCode.EngineLowOilPressure2,
                EventCode.EngineLowOilPressure3,
                EventCode.EngineLowOilPressure4);
        }

        private void HighOilTemp (double p, EventCode ident)
        {
            m_EngineEvent.Clear ();
            // Strictly above, so exactly 115 Celsius is not high.
            if (p > m_OilTemp)
                m_EngineEvent.State = true;

            switch (ident)
            {
                case EventCode.EngineFailure1:
                    m_EngineEvent.Code = EventCode.EngineHighOilTemp1;
                    break;
                case EventCode.EngineFailure2:
                    m_EngineEvent.Code = EventCode.EngineHighOilTemp2;
                    break;
                case EventCode.EngineFailure3:
                    m_EngineEvent.Code = EventCode.EngineHighOilTemp3;
                    break;
                case EventCode.EngineFailure4:
                    m_EngineEvent.Code = EventCode.EngineHighOilTemp4;
                    break;
            }

            RaiseEvent (m_EngineEvent);
            CheckGlobalEngineState(EventCode.EngineHighOilTemp,
                EventCode.EngineHighOilTemp1,
                EventCode.EngineHighOilTemp2,
                EventCode.EngineHighOilTemp3,
                EventCode.EngineHighOilTemp4);
        }

        /// <summary>
        /// The per-engine failure codes double as engine identifiers, so eCode is used directly.
        /// Only the value 1 counts as failed.
        /// </summary>
        private void EngineFail (int FailureBooleanState, EventCode eCode)
        {
            m_EngineEvent.Clear ();
            m_EngineEvent.Code = eCode;
            if (1 == FailureBooleanState)
                m_EngineEvent.State = true;
            RaiseEvent (m_EngineEvent);
            CheckGlobalEngineState (EventCode.EngineFailure,
                EventCode.EngineFailure1,
                EventCode.EngineFailure2,
                EventCode.EngineFailure3,
                EventCode.EngineFailure4);
        }

        private void EngineFire (int FireBooleanState, EventCode ident)
        {
            m_EngineEvent.Clear ();
            // Only the value 1 counts as a fire.
            if (1 == FireBooleanState)
                m_EngineEvent.State = true;

            switch (ident)
            {
                case EventCode.EngineFailure1:
                    m_EngineEvent.Code = EventCode.EngineFire1;
                    break;
                case EventCode.EngineFailure2:
                    m_EngineEvent.Code = EventCode.EngineFire2;
                    break;
                case EventCode.EngineFailure3:
                    m_EngineEvent.Code = EventCode.EngineFire3;
                    break;
                case EventCode.EngineFailure4:
                    m_EngineEvent.Code = EventCode.EngineFire4;
                    break;
            }
            RaiseEvent (m_EngineEvent);
            CheckGlobalEngineState (EventCode.EngineFire,
                EventCode.EngineFire1,
                EventCode.EngineFire2,
                EventCode.EngineFire3,
                EventCode.EngineFire4);
        }

        /// <summary>
        /// Maps a 1-based engine index to its definition; any other index returns without a
        /// request, so a count above 4 polls only four engines.
        /// </summary>
        private static void PollEngine(int count)
        {
            EventCode eCode;
            switch (count)
            {
                case 1:
                    eCode = EventCode.EngineFailure1;
                    break;
                case 2:
                    eCode = EventCode.EngineFailure2;
                    break;
                case 3:
                    eCode = EventCode.EngineFailure3;
                    break;
                case 4:
                    eCode = EventCode.EngineFailure4;
                    break;
                default:
                    return;
            }
            // The reply returns to ReceiveData under the per-engine failure code.
            GetData(DATA_REQUESTS.EngineData, eCode, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
        }

        /// <summary>
        /// Each code goes through RaiseEvent with State cleared, so codes currently in
        /// m_EngineState are removed and raised as ended, and inactive codes raise nothing.
        /// </summary>
        private void ResetAllEngineEvents ()
        {
            ResetEvent (EventCode.EngineFailure);
            ResetEvent (EventCode.EngineFailure1);
            ResetEvent (EventCode.EngineFailure2);
            ResetEvent (EventCode.EngineFailure3);
            ResetEvent (EventCode.EngineFailure4);

            ResetEvent (EventCode.EngineFire);
            ResetEvent (EventCode.EngineFire1);
            ResetEvent (EventCode.EngineFire2);
            ResetEvent (EventCode.EngineFire3);
            ResetEvent (EventCode.EngineFire4);

            ResetEvent (EventCode.EngineHighOilTemp);
            ResetEvent (EventCode.EngineHighOilTemp1);
            ResetEvent (EventCode.EngineHighOilTemp2);
            ResetEvent (EventCode.EngineHighOilTemp3);
            ResetEvent (EventCode.EngineHighOilTemp4);

            ResetEvent (EventCode.EngineLowFuelPressure);
            ResetEvent (EventCode.EngineLowFuelPressure1);
            ResetEvent (EventCode.EngineLowFuelPressure2);
            ResetEvent (EventCode.EngineLowFuelPressure3);
            ResetEvent (EventCode.EngineLowFuelPressure4);

            ResetEvent (EventCode.EngineLowOilPressure);
            ResetEvent (EventCode.EngineLowOilPressure1);
            ResetEvent (EventCode.EngineLowOilPressure2);
            ResetEvent (EventCode.EngineLowOilPressure3);
            ResetEvent (EventCode.EngineLowOilPressure4);

            ResetEvent (EventCode.HeloRotorLowRpm);
        }

        private void ResetEvent (EventCode eCode)
        {
            m_EngineEvent.Clear ();
            m_EngineEvent.Code = eCode;
            RaiseEvent (m_EngineEvent);
        }

        /// <summary>
        /// Edge-triggered: a code is raised only when State differs from its presence in
        /// m_EngineState. Example: State true for a code not yet listed adds and raises it; the
        /// same true reading again does nothing; State false later removes and raises it once.
        /// </summary>
        private void RaiseEvent (SimEvent e)
        {
            if (!m_EngineState.Contains (e.Code) && e.State)
            {
                m_EngineState.Add (e.Code);
                e.RaiseEvent ();
            }
            else if (m_EngineState.Contains (e.Code) && !e.State)
            {
                m_EngineState.Remove (e.Code);
                e.RaiseEvent ();
            }
        }

        /// <summary>
        /// The first argument is the aggregate code, the other four are its per-engine codes.
        /// Example: a fire on engine 2 makes EngineFire active; when that fire ends and no engine
        /// fire is listed, EngineFire is raised as ended once.
        /// </summary>
        private void CheckGlobalEngineState (EventCode eventCode_1,
            EventCode eventCode_2,
            EventCode eventCode_3,
            EventCode eventCode_4,
            EventCode eventCode_5)
        {
            m_EngineEvent.Clear ();
            m_EngineEvent.Code = eventCode_1;
            if (m_EngineState.Contains(eventCode_2) ||
                m_EngineState.Contains(eventCode_3) ||
                m_EngineState.Contains(eventCode_4) ||
                m_EngineState.Contains(eventCode_5))
                m_EngineEvent.State = true;
            RaiseEvent (m_EngineEvent);
        }

    }
}
