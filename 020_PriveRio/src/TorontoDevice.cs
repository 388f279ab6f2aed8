using System;
using System.Text;

namespace Zalvazo.Devices
{
	/// <summary>
	/// A device run by the Toronto driver: its alias (the model) and balias (the controller
	/// family), the profile loaded on it, control panel mode and the battery level.
	/// </summary>
	public class TorontoDevice : Device
	{
		#region Private Data Members
		Guid m_alias;
		Guid m_balias;
		bool m_cplMode;
		#endregion

		#region Public Methods
		/// <summary>
		/// The device interface class of the Toronto driver
		/// </summary>
		public static new Guid InterfaceGuid
		{
			get { return new Guid("6C3E1B52-7D8A-4F0E-9B57-2E4A1D9C0F31"); }
		}

		/// <summary>
		/// Opens the device. Throws DeviceException when no Toronto device answers at the link.
		/// </summary>
		public TorontoDevice(string link)
			: base(link)
		{
			if (!ReadGuid(this, TorontoDeviceIoctls.GetAlias, out m_alias) ||
				!ReadGuid(this, TorontoDeviceIoctls.GetBalias, out m_balias))
			{
				throw new DeviceException("No Toronto device at " + link);
			}
		}

		public Guid Alias
		{
			get { return m_alias; }
		}

		public Guid Balias
		{
			get { return m_balias; }
		}

		/// <summary>
		/// The path of the profile loaded on the device, empty when none is.
		/// </summary>
		public string Profile
		{
			get
			{
				byte[] path = new byte[1040];
				if (SendIoctl(TorontoDeviceIoctls.GetProfile, new byte[0], 0, path, path.Length))
				{
					return Helper.RemoveNulls(Encoding.Unicode.GetString(path));
				}
				return null;
			}
			set
			{
				byte[] path = Encoding.Unicode.GetBytes((value ?? "") + "\0");
				if (!SendIoctl(TorontoDeviceIoctls.SetProfile, path, path.Length, new byte[0], 0))
				{
					throw new DeviceException("Cannot load the profile on " + LinkName);
				}
			}
		}

		public void ClearProfile()
		{
			SendIoctl(TorontoDeviceIoctls.ClearProfile, new byte[0], 0, new byte[0], 0);
		}

		/// <summary>
		/// In control panel mode the device reports its raw input to the editor.
		/// </summary>
		public bool StartCplMode()
		{
			m_cplMode = SendIoctl(TorontoDeviceIoctls.StartCplMode, new byte[0], 0, new byte[0], 0);
			return m_cplMode;
		}

		public bool StopCplMode()
		{
			bool ret = SendIoctl(TorontoDeviceIoctls.StopCplMode, new byte[0], 0, new byte[0], 0);
			if (ret)
			{
				m_cplMode = false;
			}
			return ret;
		}

		/// <summary>
		/// The charge in percent, or -1 when the device gives no reading.
		/// </summary>
		public int GetBatteryChrageLevel()
		{
			byte[] level = new byte[4];
			if (SendIoctl(TorontoDeviceIoctls.GetBatteryLevel, new byte[0], 0, level, level.Length))
			{
				return BitConverter.ToInt32(level, 0);
			}
			return -1;
		}

		/// <summary>
		/// Leaves control panel mode if this object entered it.
		/// </summary>
		public void Close()
		{
			if (m_cplMode)
			{
				StopCplMode();
			}
		}

		/// <summary>
		/// The alias of the device at the link, or Guid.Empty when none answers.
		/// </summary>
		public static Guid GetAlias(string link)
		{
			Guid guid;
			ReadGuid(new Device(link), TorontoDeviceIoctls.GetAlias, out guid);
			return guid;
		}

		public static Guid GetBalias(string link)
		{
			Guid guid;
			ReadGuid(new Device(link), TorontoDeviceIoctls.GetBalias, out guid);
			return guid;
		}

		/// <summary>
		/// The profile loaded on the device at the link, or null when none answers.
		/// </summary>
		public static string GetActiveProfile(string link)
		{
			try
			{
				return new TorontoDevice(link).Profile;
			}
			catch (DeviceException)
			{
				return null;
			}
		}

		/// <summary>
		/// The driver's version, or null when the driver does not answer.
		/// </summary>
		public static VersionInfo GetDriverVersion(string link)
		{
			byte[] ver = new byte[16];
			if (new Device(link).SendIoctl(TorontoDeviceIoctls.GetDriverVersion, new byte[0], 0, ver, ver.Length))
			{
				return new VersionInfo(BitConverter.ToUInt32(ver, 0), BitConverter.ToUInt32(ver, 4),
									   BitConverter.ToUInt32(ver, 8), BitConverter.ToUInt32(ver, 12));
			}
			return null;
		}
		#endregion

		#region Private Methods
		private static bool ReadGuid(Device device, uint code, out Guid guid)
		{
			byte[] data = new byte[16];
			bool ret = device.SendIoctl(code, new byte[0], 0, data, data.Length);
			guid = ret ? new Guid(data) : Guid.Empty;
			return ret;
		}
		#endregion
	}

	internal class TorontoDeviceIoctls
	{
		private TorontoDeviceIoctls() { }

		internal static uint GetAlias
		{
			get { return SafeNativeMethods.CtlCode(111, 12, 0, 0); }
		}

		internal static uint GetBalias
		{
			get { return SafeNativeMethods.CtlCode(111, 13, 0, 0); }
		}

		internal static uint GetProfile
		{
			get { return SafeNativeMethods.CtlCode(111, 14, 0, 0); }
		}

		internal static uint SetProfile
		{
			get { return SafeNativeMethods.CtlCode(111, 15, 0, 0); }
		}

		internal static uint ClearProfile
		{
			get { return SafeNativeMethods.CtlCode(111, 16, 0, 0); }
		}

		internal static uint GetDriverVersion
		{
			get { return SafeNativeMethods.CtlCode(111, 17, 0, 0); }
		}

		internal static uint StartCplMode
		{
			get { return SafeNativeMethods.CtlCode(111, 18, 0, 0); }
		}

		internal static uint StopCplMode
		{
			get { return SafeNativeMethods.CtlCode(111, 19, 0, 0); }
		}

		internal static uint GetBatteryLevel
		{
			get { return SafeNativeMethods.CtlCode(111, 0xBA, 0, 0); }
		}
	}
}
