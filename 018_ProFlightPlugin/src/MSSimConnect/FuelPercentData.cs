/*
 * Packed pair of doubles, a capacity followed by a percentage, with no padding.
 */
namespace ProFlightPlugin.MSSimConnect
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct FuelPercentData
    {
        public double capacity;
        public double percentage;
    }
}
