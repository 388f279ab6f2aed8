namespace ProFlightPlugin.MSSimConnect
{
    using System;
    using Microsoft.FlightSimulator.SimConnect;

    /// <summary>
    /// Base of the SimConnect processors: static helpers that register checkers with the SimConnect
    /// event processor and pass data definitions and requests to the SimConnect plugin.
    /// </summary>
    public class SubSystemProcessor : ProFlightPlugin.FlightEvents.ISubSystemProcessor
    {
        protected static bool AddProcessor(EventChecker fn)
        {
            return SimConnectEventProcessor.Instance().AddProcessor(fn);
        }

        protected static bool AddProcessor(EventCheckerHandler fn)
        {
            return SimConnectEventProcessor.Instance().AddProcessor(fn);
        }

        protected static void AddDataEventHandle(SimConnectFlightPlugin.DataFunctor fn)
        {
            SimConnectFlightPlugin.Instance().AddDataEventHandle(fn);
        }

        protected static void AddToDataDefinition(Enum defineID, string datumName, string unitsName, SIMCONNECT_DATATYPE datumType, float epsilon, uint datumID)
        {
            SimConnectFlightPlugin.Instance().AddToDataDefinition(defineID, datumName, unitsName, datumType, epsilon, datumID);
        }

        protected static void RegisterDataDefineStruct<T>(Enum defineID)
        {
            SimConnectFlightPlugin.Instance().RegisterDataDefineStruct<T>(defineID);
        }

        protected static void GetData(Enum requestID, Enum defineID, uint radiusMeters, SIMCONNECT_SIMOBJECT_TYPE type)
        {
            SimConnectFlightPlugin.Instance().GetData(requestID, defineID, radiusMeters, type);
        }
    }
}
