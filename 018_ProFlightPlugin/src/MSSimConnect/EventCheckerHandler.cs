/*
 * Callback that receives a SimConnect event together with the SimConnect instance that delivered
 * it.
 */
namespace ProFlightPlugin.MSSimConnect
{
    using Microsoft.FlightSimulator.SimConnect;

    public delegate void EventCheckerHandler(SimConnect sender, SIMCONNECT_RECV_EVENT data);
}
