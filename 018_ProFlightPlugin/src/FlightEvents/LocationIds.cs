/*
 * Location bit flags that can be combined with OR; None is zero.
 */
namespace ProFlightPlugin.FlightEvents
{
    using System;

    [Flags]
    public enum LocationIds
    {
        Center = 1,
        Engine3 = 4,
        Engine4 = 8,
        LeftTip = 2,
        None = 0
    }
}
