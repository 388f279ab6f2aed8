/*
 * Carries one flight event: a code, an on/off state and an engine id. RaiseEvent hands the object
 * itself to the EventProcessor singleton. Every constructor first calls Clear, so any field a
 * constructor leaves unset starts as NoEvent, false or EngineIds.None.
 */
using ProFlightPlugin.MSSimConnect;

namespace ProFlightPlugin.FlightEvents
{
    public class SimEvent
    {
        internal SimEvent()
        {
            Clear();
        }

        internal SimEvent(EventCode eCode)
        {
            Clear();
            Code = eCode;
        }

        internal SimEvent(EventCode eCode, bool state)
        {
            Clear();
            Code = eCode;
            State = state;
        }

        public void Clear()
        {
            Code = EventCode.NoEvent;
            State = false;
            Engine = EngineIds.None;
        }

        public void RaiseEvent()
        {
            EventProcessor.Instance().RaiseEvent(this);
        }

        public EventCode Code
        {
            get;
            set;
        }

        public bool State
        {
            get;
            set;
        }

        public EngineIds Engine
        {
            get;
            set;
        }
    }
}
