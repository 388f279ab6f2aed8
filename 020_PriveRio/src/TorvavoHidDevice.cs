using System;

namespace Zalvazo.Devices
{
	/// <summary>
	/// Tells which device interfaces a device exposes besides the one it was found by.
	/// </summary>
	public class TorvavoHidDevice
	{
		Device m_device;

		public TorvavoHidDevice(Device device)
		{
			m_device = device;
		}

		/// <summary>
		/// True when the device instance is listed under the interface class as well.
		/// </summary>
		public bool SupportsInterface(Guid guid)
		{
			DeviceList list = new DeviceList(guid);
			list.EnumerateExistingDevices();
			foreach (Device device in list.Devices)
			{
				if (string.Compare(device.LinkNameNoInterface, m_device.LinkNameNoInterface, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
