/*
 * Request identifiers for data requests; the cockpit processor sends all of its requests as Data.
 */
namespace ProFlightPlugin.MSSimConnect
{
    internal enum DATA_REQUESTS
    {
        Data = 0,
        Fuel = 1,
        FuelLevel = 2,
        EngineData = 3
    }
}
