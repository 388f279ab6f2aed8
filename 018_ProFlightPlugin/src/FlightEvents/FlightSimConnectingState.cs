/*
 * State that keeps asking the context to connect while the simulator runs and falls back to the
 * recovery state when it does not.
 */
namespace ProFlightPlugin.FlightEvents
{
    using Microsoft.FlightSimulator.SimConnect;

    internal class FlightSimConnectingState : FlightSimAbstractState
    {
        private const int m_Delay = 0x3e8;
        private static FlightSimAbstractState m_Instance;
        private int m_Result = -1;

        public static FlightSimAbstractState Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new FlightSimConnectingState();
            }
            return m_Instance;
        }

        /// <summary>
        /// After either branch it passes m_Result to the context, then returns 0x3e8, that is 1000,
        /// as the delay.
        /// </summary>
        public override int Poll()
        {
            if(SimRunning())
            {
                this.m_Context.Connect();
            }
            else
            {
                this.m_Context.ChangeState(FlightSimRecoveryState.Instance());
            }
            this.m_Context.TranslateResultCode(this.m_Result);
            return m_Delay;
        }
    }
}
