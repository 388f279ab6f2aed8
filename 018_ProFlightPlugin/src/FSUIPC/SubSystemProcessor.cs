/*
 * Lets subsystem processors register checker delegates with the single shared
 * FsuipcEventProcessor.
 */
namespace ProFlightPlugin.FSUIPC
{
    public class SubSystemProcessor : ProFlightPlugin.FlightEvents.ISubSystemProcessor
    {
        protected bool AddProcessor(EventCheckerDelegate fn)
        {
            return FsuipcEventProcessor.Instance().AddProcessor(fn);
        }
    }
}
