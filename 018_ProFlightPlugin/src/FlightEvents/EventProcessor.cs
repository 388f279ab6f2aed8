/*
 * Keeps a static list of event codes that are currently on, and forwards an event to EventManager
 * only when it changes that set. RefreshEvents re-sends every active code, and
 * CheckMasterStatusList derives a master event from the active set.
 */
namespace ProFlightPlugin.FlightEvents
{
    using System;
    using System.Collections.Generic;

    public class EventProcessor
    {
        private static List<EventCode> m_PlaneState = new List<EventCode>();
        private static EventProcessor m_Instance = null;

        private EventProcessor()
        {
        }

        public static EventProcessor Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new EventProcessor();
            }

            return m_Instance;
        }

        /// <summary>
        /// Forwards e only when its State differs from whether its code is already in m_PlaneState,
        /// then adds or removes the code to match. For example, a true event for an absent code is
        /// forwarded and added, and the same event on the next pass is dropped. Events with the
        /// NoEvent code are ignored.
        /// </summary>
        internal void RaiseEvent(SimEvent e)
        {
            bool isEnabled = m_PlaneState.Contains(e.Code);

            if (e.Code == EventCode.NoEvent)
            {
                return;
            }

            if (isEnabled != e.State)
            {
                EventManager.Instance().RaiseEvent(e);

                if (e.State)
                {
                    EventLogger.Instance().Write("Adding " + e.Code + " to plane state");
                    m_PlaneState.Add(e.Code);
                }
                else
                {
                    EventLogger.Instance().Write("Removing " + e.Code + " from plane state");
                    m_PlaneState.Remove(e.Code);
                }
            }
        }

        /// <summary>
        /// Raises masterEvent as true if any active code appears in list, otherwise as false. Only
        /// the first matching code is logged as the cause, because the State guard stops later
        /// matches.
        /// </summary>
        private static void CheckMasterStatusList(List<EventCode> list, EventCode masterEvent)
        {
            SimEvent simEvent = new SimEvent();
            simEvent.Code = masterEvent;
            foreach (EventCode planeState in m_PlaneState)
            {
                if (list.Contains(planeState) && !simEvent.State)
                {
                    simEvent.State = true;
                    EventLogger.Instance().Write(masterEvent + " Because Of: " + planeState);
                }
            }

            simEvent.RaiseEvent();
            GC.Collect();
        }

        public void RefreshEvents()
        {
            EventLogger.Instance().Write("Refreshing Events");

            // Iterates over a copy so the list can change while EventManager handles the events.
            // Every active code is sent with State true, and m_PlaneState itself is left
            // unchanged.
            foreach (EventCode code in m_PlaneState.ToArray())
            {
                SimEvent e = new SimEvent();
                e.Code = code;
                e.State = true;
                EventManager.Instance().RaiseEvent(e);
            }

            GC.Collect();
        }
    }
}
