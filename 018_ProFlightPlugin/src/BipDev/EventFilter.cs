using System.Collections.Generic;
using ProFlightPlugin.FlightEvents;

namespace ProFlightPlugin.BipDev {
    /// <summary>
    /// A subscriber to the event bus: an event goes first to the function registered for its code,
    /// if any, and then to HandleEvent.
    /// </summary>
    abstract class EventFilter {

        Dictionary<EventCode, EventManager.SimEventSubscriber> m_Functions = new Dictionary<EventCode, EventManager.SimEventSubscriber>();
        EventManager.SimEventSubscriber m_Subscriber;

        protected EventFilter() {
            m_Subscriber = OnEvent;
            EventManager.Instance().SubscriberList.Add(m_Subscriber);
        }

        protected void RegisterFnForEvent(EventCode code, EventManager.SimEventSubscriber fn) {
            m_Functions[code] = fn;
        }

        public abstract void HandleEvent(SimEvent e);

        /// <summary>
        /// Stops the events; used when the panel is unplugged.
        /// </summary>
        public void Unsubscribe() {
            EventManager.Instance().SubscriberList.Remove(m_Subscriber);
        }

        void OnEvent(SimEvent e) {
            EventManager.SimEventSubscriber fn;
            if (m_Functions.TryGetValue(e.Code, out fn))
                fn(e);
            HandleEvent(e);
        }
    }
}
