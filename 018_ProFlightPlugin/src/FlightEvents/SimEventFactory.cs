namespace ProFlightPlugin.FlightEvents
{
    /// <summary>
    /// Hands out events for the checkers; each call gives a new, cleared event (NoEvent, off), so
    /// a caller can hold several at once.
    /// </summary>
    public class SimEventFactory
    {
        private static SimEventFactory m_Instance = new SimEventFactory();

        public static SimEventFactory Instance
        {
            get { return m_Instance; }
        }

        public SimEvent AquireSimEvent()
        {
            return new SimEvent();
        }
    }
}
