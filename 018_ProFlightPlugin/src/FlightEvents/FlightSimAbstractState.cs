namespace ProFlightPlugin.FlightEvents
{
    /// <summary>
    /// Base of the connection states. The plugin that entered the state is its context; each poll
    /// acts on it and returns how many milliseconds to sleep before the next poll.
    /// </summary>
    public abstract class FlightSimAbstractState
    {
        protected FlightPlugin m_Context;

        public abstract int Poll();

        public virtual void SetContext(FlightPlugin context)
        {
            m_Context = context;
        }

        protected bool SimRunning()
        {
            return Program.FlightSimRunning();
        }
    }
}
