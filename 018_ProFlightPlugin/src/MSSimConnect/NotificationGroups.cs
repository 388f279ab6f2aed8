/*
 * SimConnect notification group identifiers: Cockpit is zero and Fuel is one.
 */
namespace ProFlightPlugin.MSSimConnect
{
    public enum NotificationGroups
    {
        Cockpit = 0,
        Fuel = 1
    }
}
