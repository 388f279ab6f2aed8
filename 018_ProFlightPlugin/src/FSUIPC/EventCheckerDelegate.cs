/*
 * Parameterless callback type used to register the FSUIPC fuel checks.
 */
namespace ProFlightPlugin.FSUIPC
{
    public delegate void EventCheckerDelegate();
}
