/*
 * Parameterless checker callback; the cockpit processor registers its data-request methods through
 * it.
 */
namespace ProFlightPlugin.MSSimConnect
{
    using Microsoft.FlightSimulator.SimConnect;

    public delegate void EventChecker();
}
