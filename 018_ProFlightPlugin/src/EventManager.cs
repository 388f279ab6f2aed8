/*
 * A lazily created single event bus passes each raised SimEvent to every delegate in
 * SubscriberList.
 */
using System.Collections.Generic;
using ProFlightPlugin.FlightEvents;

namespace ProFlightPlugin {
    class EventManager {
        private EventManager() {
            SubscriberList = new List<SimEventSubscriber>();
        }

        public delegate void SimEventSubscriber(SimEvent e);

        public List<SimEventSubscriber> SubscriberList { get; set; }


        private static EventManager m_Instance;
        public static EventManager Instance() {
            if (m_Instance == null) {
                m_Instance = new EventManager();
            }
            return m_Instance;
        }
        /// <summary>
        /// Iterates a copy, so a subscriber may add or remove subscribers during dispatch without
        /// breaking the loop.
        /// </summary>
        public void RaiseEvent(SimEvent e) {
            foreach (var subscriber in SubscriberList.ToArray()) {
                subscriber(e);
            }
        }
    }
}
