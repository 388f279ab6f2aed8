/*
 * Supplies the control code that reads a device's product string.
 */
namespace Zalvazo.Devices
{
	internal class DeviceIoctls
	{
		private DeviceIoctls() { }

		internal static uint GetProductString
		{
			get { return SafeNativeMethods.CtlCode(111, 11, 2, 0); }
		}
	}
}
