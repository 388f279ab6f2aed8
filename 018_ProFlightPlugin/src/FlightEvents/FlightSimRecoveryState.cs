 /*
  * Handles the disconnected state. On entry it raises a Disconnected event, and each Poll scans
  * the running processes for any whose name contains an entry of Program.GAME_FOLDERS. A match
  * moves the context to the connecting state; if nothing matches, it logs the result and stops the
  * context.
  */
 namespace ProFlightPlugin.FlightEvents
{
    using System.Diagnostics;

    internal class FlightSimRecoveryState : FlightSimAbstractState
    {
        private const int m_Delay = 100;
        private static FlightSimAbstractState m_Instance;

        public static FlightSimAbstractState Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new FlightSimRecoveryState();
            }

            return m_Instance;
        }

        public override int Poll()
        {
            EventLogger.Instance().Write("Disconnected, attempting recovery");
            string result = "fsx not found";
            // Returns at the first match, checking every process against every folder entry until
            // then; Poll returns 0 in both outcomes.
            foreach (Process proc in Process.GetProcesses())
            {
                foreach (string processName in Program.GAME_FOLDERS)
                {
                    if (proc.ProcessName.Contains(processName))
                    {
                        result = "fsx found, reconnecting";
                        m_Context.ChangeState(FlightSimConnectingState.Instance());
                        return 0;
                    }
                }
            }

            EventLogger.Instance().Write(result);
            m_Context.Stop();
            return 0;
        }

        /// <summary>
        /// Because the event is raised here, Disconnected goes out once each time this state is
        /// attached to a context, not on every Poll.
        /// </summary>
        public override void SetContext(FlightPlugin context)
        {
            base.SetContext(context);
            SimEvent unplugged = new SimEvent() { Code = EventCode.Disconnected, State = true };
            unplugged.RaiseEvent();
        }
    }
}
