/*
 * Base class that runs a polling loop against the current connection state object. Worker asks the
 * state to Poll under m_Lock and sleeps for the number of milliseconds it returns, until Stop sets
 * the flag under the same lock. States change the plugin through ChangeState, which hands them a
 * back-reference with SetContext.
 */
using System.Threading;

namespace ProFlightPlugin.FlightEvents
{
    public abstract class FlightPlugin
    {
        protected object                m_Lock;
        protected bool                  m_Stop;
        protected Thread                m_EventThread;
        protected int                   m_LastError;
        private FlightSimAbstractState  m_State;
        
        public abstract void GetEvents();
        public abstract bool Connect();
        public abstract void TranslateResultCode(int code);

        protected FlightPlugin()
        {
            m_Lock = new object();
            // The thread object is only created here, never started. Worker replaces it with
            // whichever thread actually runs the loop.
            m_EventThread = new Thread(this.Worker);
            m_Stop = false;

            ChangeState(FlightSimConnectingState.Instance());
        }

        /// <summary>
        /// Reassigning the current state is a no-op, so SetContext runs only when the state really
        /// changes.
        /// </summary>
        public void ChangeState(FlightSimAbstractState state)
        {
           
            if (m_State != state)
            {
                m_State = state;
                m_State.SetContext(this);
            }
        }

        public FlightSimAbstractState GetState()
        {
            return m_State;
        }

        /// <summary>
        /// Raises a Disconnected event, so the panels show the lost link, and sets the stop flag.
        /// </summary>
        public void Kill()
        {
            SimEvent e = new SimEvent();
            e.Code = EventCode.Disconnected;
            e.State = true;
            e.RaiseEvent();
            Stop();
        }

        /// <summary>
        /// When called from another thread it polls every 500 ms until stop is requested or the
        /// worker thread ends. If Worker has not started yet, the stored thread is not alive and
        /// the wait ends at once.
        /// </summary>
        public void WaitForExit()
        {
            if (Thread.CurrentThread != m_EventThread)
            {
                while (!m_Stop && m_EventThread.IsAlive)
                {
                    Thread.Sleep(500);
                }
            }

            Stop();
        }

        public int LastError { get { return m_LastError; } }

        /// <summary>
        /// Blocks the calling thread until Stop is called. Poll runs under m_Lock, so a Stop from
        /// another thread takes effect after the current poll and sleep.
        /// </summary>
        public void Worker()
        {
            m_EventThread = Thread.CurrentThread;
            EventLogger.Instance().Write("Starting Worker...");

            while (false == GetStop())
            {
                
                int sleep;
                lock (m_Lock)
                   sleep =  m_State.Poll();

                Thread.Sleep(sleep);
            }
        }

        private bool GetStop()
        {
            bool retVal;
            lock (m_Lock)
            {
                retVal = m_Stop;
            }
            return retVal;
        }

        public void Stop()
        {
            lock (m_Lock)
            {
                m_Stop = true;
            }
        }
    }
}
