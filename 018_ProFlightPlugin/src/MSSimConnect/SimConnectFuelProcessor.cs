namespace ProFlightPlugin.MSSimConnect
{
    using System.Collections.Generic;
    using Microsoft.FlightSimulator.SimConnect;
    using ProFlightPlugin.FlightEvents;

    /// <summary>
    /// Fuel lamps from the tank levels: one lamp per tank, one per side and one for all tanks. Each
    /// tank is read as its capacity and its level in percent, keyed by the tank's lamp code.
    /// </summary>
    internal class SimConnectFuelProcessor : SubSystemProcessor
    {
        private static readonly EventCode[] m_LeftTanks = { EventCode.LeftMainFuelLow, EventCode.LeftAuxFuelLow, EventCode.LeftTipFuelLow };
        private static readonly EventCode[] m_RightTanks = { EventCode.RightMainFuelLow, EventCode.RightAuxFuelLow, EventCode.RightTipFuelLow };
        /// <summary>
        /// The last reading of each tank.
        /// </summary>
        private Dictionary<EventCode, FuelPercentData> m_Tanks = new Dictionary<EventCode, FuelPercentData>();

        internal SimConnectFuelProcessor()
        {
            Tank(EventCode.CenterFuelLow, "CENTER");
            Tank(EventCode.LeftMainFuelLow, "LEFT MAIN");
            Tank(EventCode.LeftAuxFuelLow, "LEFT AUX");
            Tank(EventCode.LeftTipFuelLow, "LEFT TIP");
            Tank(EventCode.RightMainFuelLow, "RIGHT MAIN");
            Tank(EventCode.RightAuxFuelLow, "RIGHT AUX");
            Tank(EventCode.RightTipFuelLow, "RIGHT TIP");
            AddDataEventHandle(ReceiveData);
            AddProcessor(FuelLevels);
        }

        /// <summary>
        /// The field order follows FuelPercentData: capacity, then level.
        /// </summary>
        private void Tank(EventCode eCode, string tank)
        {
            AddToDataDefinition(eCode, "FUEL TANK " + tank + " CAPACITY", "Gallons", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
            AddToDataDefinition(eCode, "FUEL TANK " + tank + " LEVEL", "Percent", SIMCONNECT_DATATYPE.FLOAT64, 0, SimConnect.SIMCONNECT_UNUSED);
            RegisterDataDefineStruct<FuelPercentData>(eCode);
            m_Tanks.Add(eCode, new FuelPercentData());
        }

        private void FuelLevels()
        {
            foreach (EventCode eCode in new List<EventCode>(m_Tanks.Keys))
            {
                GetData(DATA_REQUESTS.Fuel, eCode, 0, SIMCONNECT_SIMOBJECT_TYPE.USER);
            }
        }

        /// <summary>
        /// A tank with no capacity raises no lamp of its own; the side and total lamps are the
        /// capacity-weighted levels of their tanks.
        /// </summary>
        private void ReceiveData(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
        {
            EventCode eCode = (EventCode)data.dwDefineID;
            if (!m_Tanks.ContainsKey(eCode))
                return;
            FuelPercentData tank = (FuelPercentData)data.dwData[0];
            m_Tanks[eCode] = tank;
            if (tank.capacity != 0)
                LowFuel(eCode, tank.capacity, tank.capacity * tank.percentage);
            SideLevel(EventCode.LeftFuelLow, m_LeftTanks);
            SideLevel(EventCode.RightFuelLow, m_RightTanks);
            SideLevel(EventCode.FuelLow, m_Tanks.Keys);
        }

        private void SideLevel(EventCode eCode, IEnumerable<EventCode> tanks)
        {
            double capacity = 0;
            double fuel = 0;
            foreach (EventCode tank in tanks)
            {
                capacity += m_Tanks[tank].capacity;
                fuel += m_Tanks[tank].capacity * m_Tanks[tank].percentage;
            }
            if (capacity != 0)
                LowFuel(eCode, capacity, fuel);
        }

        /// <summary>
        /// Below FuelLowPercentage of the capacity lights the lamp.
        /// </summary>
        private void LowFuel(EventCode eCode, double capacity, double fuel)
        {
            SimEvent simEvent = SimEventFactory.Instance.AquireSimEvent();
            simEvent.Code = eCode;
            simEvent.State = fuel / capacity < FuelLowPercentage;
            RaiseEvent(simEvent);
        }
    }
}
