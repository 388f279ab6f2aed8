namespace ProFlightPlugin.FSUIPC
{
    using ProFlightPlugin.FlightEvents;

    /// <summary>
    /// Engine lamps read through FSUIPC: engine failure and, for each engine the aircraft has,
    /// fire, high oil temperature and low oil pressure, each kind with an overall lamp that is on
    /// while any engine's lamp is on. Thresholds are those of the SimConnect engine processor.
    /// </summary>
    internal class FsuipcEngineProcessor : SubSystemProcessor
    {
        /// <summary>
        /// Psi: a reading below this lights the engine's low oil pressure lamp.
        /// </summary>
        private const int m_OilPressure = 25;
        /// <summary>
        /// Celsius: only a reading above this lights the engine's high oil temperature lamp.
        /// </summary>
        private const int m_OilTemp = 115;
        /// <summary>
        /// Offsets in an engine's block: two-byte values where 16384 means 140 C and 55 psi.
        /// </summary>
        private const int m_OilTempOffset = 0x2c;
        private const int m_OilPressureOffset = 0x2e;

        private static readonly FSUIPCCode[] m_Engines = { FSUIPCCode.ENGINE_1, FSUIPCCode.ENGINE_2, FSUIPCCode.ENGINE_3, FSUIPCCode.ENGINE_4 };
        private static readonly EventCode[] m_Fire = { EventCode.EngineFire1, EventCode.EngineFire2, EventCode.EngineFire3, EventCode.EngineFire4 };
        private static readonly EventCode[] m_HighOilTemp = { EventCode.EngineHighOilTemp1, EventCode.EngineHighOilTemp2, EventCode.EngineHighOilTemp3, EventCode.EngineHighOilTemp4 };
        private static readonly EventCode[] m_LowOilPressure = { EventCode.EngineLowOilPressure1, EventCode.EngineLowOilPressure2, EventCode.EngineLowOilPressure3, EventCode.EngineLowOilPressure4 };

        internal FsuipcEngineProcessor()
        {
            AddProcessor(new EventCheckerDelegate(EngineFailure));
            AddProcessor(new EventCheckerDelegate(Engines));
        }

        private void EngineFailure()
        {
            Raise(EventCode.FailEngine, FsuipcFlightPlugin.Instance().GetValue((int)FSUIPCCode.FAIL_ENGINE, 1) == 1);
        }

        /// <summary>
        /// Engines past the aircraft's count are not read and their lamps are off. The fire flags
        /// hold one bit per engine, engine 1 in bit 0.
        /// </summary>
        private void Engines()
        {
            FsuipcFlightPlugin fsuipc = FsuipcFlightPlugin.Instance();
            int count = fsuipc.GetValue((int)FSUIPCCode.NUMBER_OF_ENGINES, 2);
            int fireFlags = fsuipc.GetValue((int)FSUIPCCode.ENGINE_FIRE, 1);
            bool anyFire = false;
            bool anyHot = false;
            bool anyLowOil = false;

            for (int i = 0; i < m_Engines.Length; i++)
            {
                bool exists = i < count;
                bool fire = exists && (fireFlags & (1 << i)) != 0;
                bool hot = exists && fsuipc.GetValue((int)m_Engines[i] + m_OilTempOffset, 2) * 140.0 / 16384 > m_OilTemp;
                bool lowOil = exists && fsuipc.GetValue((int)m_Engines[i] + m_OilPressureOffset, 2) * 55.0 / 16384 < m_OilPressure;
                Raise(m_Fire[i], fire);
                Raise(m_HighOilTemp[i], hot);
                Raise(m_LowOilPressure[i], lowOil);
                anyFire |= fire;
                anyHot |= hot;
                anyLowOil |= lowOil;
            }

            Raise(EventCode.EngineFire, anyFire);
            Raise(EventCode.EngineHighOilTemp, anyHot);
            Raise(EventCode.EngineLowOilPressure, anyLowOil);
        }

        private void Raise(EventCode code, bool state)
        {
            SimEvent simEvent = SimEventFactory.Instance.AquireSimEvent();
            simEvent.Code = code;
            simEvent.State = state;
            RaiseEvent(simEvent);
        }
    }
}
