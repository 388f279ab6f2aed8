/*
 * Engine bit flags, one bit per engine, combinable with OR; None is zero.
 */
namespace ProFlightPlugin.FlightEvents
{
    using System;

    [Flags]
    public enum EngineIds
    {
        Engine1 = 1,
        Engine2 = 2,
        Engine3 = 4,
        Engine4 = 8,
        None = 0
    }
}
