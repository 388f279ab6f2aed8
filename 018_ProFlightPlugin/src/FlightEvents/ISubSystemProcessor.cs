/*
 * Base class for subsystem processors, with a fuel threshold of 10 percent and helpers that raise
 * one event or a list of events in list order.
 */
using System.Collections.Generic;

namespace ProFlightPlugin.FlightEvents
{
    public abstract class ISubSystemProcessor
    {
       

        public const int FuelLowPercentage = 10;

        protected void RaiseEvent(SimEvent e)
        {
            e.RaiseEvent();
        }

        protected void RaiseEvent(List<SimEvent> events)
        {
            foreach (SimEvent e in events)
            {
                e.RaiseEvent();
            }
        }
    }
}
