/*
 * One packed double; this struct is registered for gear position and suction pressure replies.
 */
namespace ProFlightPlugin.MSSimConnect
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct FloatData
    {
        public double data;
    }
}
