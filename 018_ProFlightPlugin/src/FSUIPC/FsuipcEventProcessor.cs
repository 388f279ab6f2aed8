/*
 * Holds one shared list of check delegates and runs them in order each time GetEvents is called,
 * stopping early when the plugin reports an error. Instance creates the object on first use, and
 * Init then builds the cockpit, engine and fuel processors.
 */
namespace ProFlightPlugin.FSUIPC
{
    using System.Collections.Generic;
    using ProFlightPlugin.FlightEvents;

    internal class FsuipcEventProcessor
    {
        private FsuipcCockpitProcessor m_Cockpit;
        private FsuipcEngineProcessor m_Engine;
        private FsuipcFuelProcessor m_Fuel;
        private static FsuipcEventProcessor m_Instance;

        private FsuipcEventProcessor()
        {
            EventCheckerList = new List<EventCheckerDelegate>();
        }

        private void Init()
        {
            m_Cockpit = new FsuipcCockpitProcessor();
            m_Engine = new FsuipcEngineProcessor();
            m_Fuel = new FsuipcFuelProcessor();
        }

        public List<EventCheckerDelegate> EventCheckerList
        {
            get;
            set;
        }

        /// <summary>
        /// m_Instance is assigned before Init runs, so any call to Instance made while the
        /// sub-processors are being built returns this same object instead of creating another.
        /// </summary>
        public static FsuipcEventProcessor Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new FsuipcEventProcessor();
                m_Instance.Init();
            }

            return m_Instance;
        }

        public void GetEvents()
        {
            // Runs the checkers in list order. After each one, the plugin's LastError is passed to
            // HandleError, and a true result skips the remaining checkers for this pass.
            foreach (EventCheckerDelegate checker in EventCheckerList)
            {
                checker();
                if (CheckErrors())
                {
                    break;
                }
            }
        }

        private bool CheckErrors()
        {
            return FsuipcFlightPlugin.Instance().HandleError(FsuipcFlightPlugin.Instance().LastError);
        }

        /// <summary>
        /// Delegate equality compares both the target object and the method, so the same method of
        /// the same object is stored once; a second registration returns false.
        /// </summary>
        public bool AddProcessor(EventCheckerDelegate fn)
        {
            if (!EventCheckerList.Contains(fn))
            {
                EventCheckerList.Add(fn);
                return true;
            }

            return false;
        }
    }
}
