using ProFlightPlugin.MSSimConnect;

namespace ProFlightPlugin.FlightEvents
{
    internal class FlightSimDisconnectedState : FlightSimAbstractState
    {
        private const int m_Delay = 0;
        private static FlightSimAbstractState m_Instance;

        public static FlightSimAbstractState Instance ()
        {
            if (m_Instance == null)
            {
                m_Instance = new FlightSimDisconnectedState ();
            }

            return m_Instance;
        }

        public override int Poll ()
        {
            // Every poll in this state ends the connection; no sleep follows, so the worker sees
            // the stop flag at once.
            m_Context.Kill ();
            return (0);
        }

        /// <summary>
        /// Each time a context is set, a Disconnected event is raised with State true, even if the
        /// instance is reused.
        /// </summary>
        public override void SetContext (FlightPlugin context)
        {
            base.SetContext (context);
            var aDisconnectedState = new SimEvent ();
            aDisconnectedState.Code = EventCode.Disconnected;
            aDisconnectedState.State = true;
            aDisconnectedState.RaiseEvent ();
        }
    }
}
