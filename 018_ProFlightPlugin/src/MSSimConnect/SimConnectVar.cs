/*
 * Enumeration of simulation variable identifiers; it holds only TotalGearPosition, equal to zero.
 */
namespace ProFlightPlugin.MSSimConnect
{
    internal enum SimConnectVar
    {
        TotalGearPosition = 0
    }
}
