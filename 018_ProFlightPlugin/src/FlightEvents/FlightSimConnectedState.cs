namespace ProFlightPlugin.FlightEvents
{
    /// <summary>
    /// State while the simulator is connected: every poll runs the plugin's checkers.
    /// </summary>
    internal class FlightSimConnectedState : FlightSimAbstractState
    {
        /// <summary>
        /// The poll interval in milliseconds.
        /// </summary>
        private const int m_Delay = 250;
        private static FlightSimAbstractState m_Instance;

        public static FlightSimAbstractState Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new FlightSimConnectedState();
            }
            return m_Instance;
        }

        public override int Poll()
        {
            m_Context.GetEvents();
            return m_Delay;
        }
    }
}
