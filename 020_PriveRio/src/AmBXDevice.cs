/*
 * Drives a device over two channels. Device-control calls through the wrapped Device read the info
 * block, the capability count and each capability's 138-byte record, and write a capability back.
 * Short 9-byte HID feature reports set lights, start rumble, stop an output, and repeat a
 * capability's scale and enabled flag. The constructor throws for a device whose HID wrapper does
 * not report InterfaceGuid, so every later call works on a device that passed that check.
 * DeviceInfo and Capability parse those byte records, Capability also builds the record
 * SetCapability sends, and AmBXDeviceIoctls supplies the control codes.
 */
using System;
using System.Text;

namespace Zalvazo.Devices
{
/// <summary>
/// AmBX class.
/// </summary>
	public class AmBXDevice
	{
		/// <summary>
		/// Shared by every call; each feature-report method opens its own HidDevice on it and
		/// closes it again before returning.
		/// </summary>
		internal Device m_device;

		/// <summary>
		/// A new Guid is parsed from the fixed string on every read; the constructor tests the
		/// device against it.
		/// </summary>
		public static Guid InterfaceGuid
		{
			get { return new Guid("D0D280A9-E6EC-4E46-AB62-9B89D95DE3D3"); }
		}


		public AmBXDevice(Device device)
		{
			m_device = device;
			
			Guid guid = InterfaceGuid;
			TorvavoHidDevice hiddev = new TorvavoHidDevice(device);
			// Throwing here means no instance is ever returned for a device that fails the
			// interface check.
			if (!hiddev.SupportsInterface(guid))
				throw new DeviceException("Not an ambx device");
		}

		public DeviceInfo Device
		{
			get
			{
				// 513 bytes is the size DeviceInfo.FromBytes needs: 1 id byte, then 128 name, 256
				// description and 128 vendor bytes. If the call fails, an empty DeviceInfo with
				// null strings comes back instead of an exception.
				byte[] bytes = new byte[513];
				if (m_device.SendIoctl(AmBXDeviceIoctls.GetDeviceInfo, new byte[0], 0, bytes, 513)) {
					return new DeviceInfo(bytes);
				}

				return new DeviceInfo();
			}
		}

		public int CapabilityCount
		{
			get
			{
				byte[] bytes = new byte[4];
				if (m_device.SendIoctl(AmBXDeviceIoctls.GetCapabilityCount, new byte[0], 0, bytes, 4)) {
					// The reply bytes go to Helper in the order 3,2,1,0, the same order used to
					// pack an index below; a failed call yields 0, so a loop up to this count runs
					// no times.
					uint num = Helper.BytesToUInt(bytes[3], bytes[2], bytes[1], bytes[0]);
					return (int)num;
				}

				return 0;
			}
		}

		public Capability GetCapability(int index)
		{
			byte[] ins = new byte[4];
			byte[] outs = new byte[138];

			// The index is packed into 4 bytes in the order CapabilityCount unpacks; outs matches
			// the 138-byte record Capability.FromBytes reads.
			Helper.UIntToBytes((uint)index, ref ins[3], ref ins[2], ref ins[1], ref ins[0]);

			if (m_device.SendIoctl(AmBXDeviceIoctls.GetCapabilityInfo, ins, 4, outs, 138))
				return new Capability(outs);

			// On failure the default Capability has Name "" and all other fields zero.
			return new Capability();
		}

		public void SetCapability(int index, Capability caps)
		{
			// 142 bytes = 4 index bytes followed by the 138-byte capability record, copied in from
			// offset 4.
			byte[] ins = new byte[142];
			Helper.UIntToBytes((uint)index, ref ins[3], ref ins[2], ref ins[1], ref ins[0]);

			byte[] capbytes = caps.ToBytes();
			for (int i = 0; i < capbytes.Length; i++)
				ins[4 + i] = capbytes[i];
			m_device.SendIoctl(AmBXDeviceIoctls.SetCapabilityInfo, ins, 142, new byte[0], 0);

			// After the control call, scale and enabled are also sent as feature report 0xA1, and
			// only if the HID handle opens.
			HidDevice dev = new HidDevice();
			if (dev.Open(m_device)) {
				byte[] wbytes = new byte[9];
				// Byte 0 selects the command and byte 1 the output index; bytes not set stay 0 in
				// the 9-byte report.
				wbytes[0] = 0xA1;
				wbytes[1] = (byte)index;
				wbytes[2] = caps.Scale;
				wbytes[3] = (byte)(caps.Enabled ? 0x01 : 0x00);
				dev.SetFeature(wbytes);
				dev.Close();
			}
		}

		public void SetLight(int index, int red, int green, int blue, int time)
		{
			HidDevice dev = new HidDevice();
			if (dev.Open(m_device)) {
				byte[] wbytes = new byte[9];
				wbytes[0] = 0xA2;
				wbytes[1] = (byte)index;
				// The byte casts keep only the low 8 bits, so a red of 300 is sent as 44.
				wbytes[2] = (byte)red;
				wbytes[3] = (byte)green;
				wbytes[4] = (byte)blue;
				// Here time fills bytes 5 to 8 in forward argument order, unlike the 3,2,1,0 order
				// used for indexes in the control buffers.
				Helper.UIntToBytes((uint)time, ref wbytes[5], ref wbytes[6], ref wbytes[7], ref wbytes[8]);
				dev.SetFeature(wbytes);
				dev.Close();
			}
		}

		public void SetRumble(int index)
		{
			HidDevice dev = new HidDevice();
			if (dev.Open(m_device)) {
				byte[] wbytes = new byte[9];
				// Rumble sends only the command and index; there is no strength or duration field.
				wbytes[0] = 0xA3;
				wbytes[1] = (byte)index;
				dev.SetFeature(wbytes);
				dev.Close();
			}
		}

		public void Stop(int index)
		{
			HidDevice dev = new HidDevice();
			if (dev.Open(m_device)) {
				byte[] wbytes = new byte[9];
				wbytes[0] = 0xA0;
				wbytes[1] = (byte)index;
				dev.SetFeature(wbytes);
				dev.Close();
			}

		}

		public class DeviceInfo
		{
			private byte m_id;
			public byte ID
			{
				get { return m_id; }
			}
			private string m_name;
			public string Name
			{
				get { return m_name; }
			}
			private string m_desc;
			public string Description
			{
				get { return m_desc; }
			}
			private string m_vendor;
			public string Vendor
			{
				get { return m_vendor; }
			}

			public DeviceInfo()
			{
			}

			public DeviceInfo(byte[] bytes)
			{
				FromBytes(bytes);
			}

			public void FromBytes(byte[] bytes)
			{
				// A shorter buffer leaves every field at its default: id 0 and null strings.
				if (bytes.Length >= 513) {
					m_id = bytes[0];
					m_name = System.Text.Encoding.ASCII.GetString(bytes, 1, 128).Trim();
					m_desc = System.Text.Encoding.ASCII.GetString(bytes, 129, 256).Trim();
					m_vendor = System.Text.Encoding.ASCII.GetString(bytes, 385, 128).Trim();
				}
			}
		}

		public class Capability
		{
			private byte m_id;
			public byte ID
			{
				get { return m_id; }
			}

			private string m_name = "";
			public string Name
			{
				get { return m_name; }
			}

			private CapType m_type;
			public CapType Type
			{
				get { return m_type; }
			}

			private CapEffect m_effect;
			public CapEffect Effect
			{
				get { return m_effect; }
			}

			private CapLocation m_loc;
			public CapLocation Location
			{
				get { return m_loc; }
				set { m_loc = value; }
			}

			private CapHeight m_height;
			public CapHeight Height
			{
				get { return m_height; }
				set { m_height = value; }
			}

			private bool m_enabled;
			public bool Enabled
			{
				get { return m_enabled; }
				set { m_enabled = value; }
			}

			private byte m_scale;
			public byte Scale
			{
				get { return m_scale; }
				set { m_scale = value; }
			}

			public Capability()
			{
			}

			public Capability(byte[] bytes)
			{
				FromBytes(bytes);
			}

			public void FromBytes(byte[] bytes)
			{
				// Record layout: 0 id, 1 to 128 name, 129 type, 130 effect, 131 location, 132
				// center flag, 133 height, 134 enabled, 135 scale; bytes 136 and 137 are not read.
				if (bytes.Length >= 138) {
					m_id = bytes[0];
					m_name = System.Text.Encoding.ASCII.GetString(bytes, 1, 128).Trim();
					m_type = (CapType)bytes[129];
					m_effect = (CapEffect)bytes[130];
					m_loc = (CapLocation)bytes[131];
					// Center is 0x100 and cannot fit in byte 131, so a 1 in byte 132 overrides
					// whatever location byte 131 gave.
					if (bytes[132] == 1)
						m_loc = CapLocation.Center;
					m_height = (CapHeight)bytes[133];
					m_enabled = bytes[134] > 0;
					m_scale = bytes[135];
				}

				//Fix a possible problem with name being returned as null.
				if (m_name == null)
					m_name = "";
			}

			public byte[] ToBytes()
			{
				//Fix a possible problem with the name being null.
				if (m_name == null)
					m_name = "";

				byte[] capBytes = new byte[138];
				capBytes[0] = m_id;

				// Encoding.ASCII turns non-ASCII characters into '?'; names over 128 bytes are
				// cut, and shorter ones leave zero padding.
				byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(m_name);
				for (int i = 0; i < 128 && i < nameBytes.Length; i++)
					capBytes[1 + i] = nameBytes[i];

				capBytes[129] = (byte)m_type;
				capBytes[130] = (byte)m_effect;
				capBytes[131] = (byte)m_loc;
				// Casting Center (0x100) to byte writes 0 into byte 131, so this flag carries it;
				// FromBytes reverses the mapping.
				capBytes[132] = (byte)(m_loc == CapLocation.Center ? 1 : 0);
				capBytes[133] = (byte)m_height;
				capBytes[134] = (byte)(m_enabled ? 1 : 0);

				capBytes[135] = m_scale;
				
				return capBytes;
			}

			public enum CapType
			{
				Light = 0,
				Rumbler = 1,
				Fan = 2
			}

			public enum CapEffect
			{
				NoEffect = 0,
				Fade = 1
			}

			/// <summary>
			/// Each value is one bit, and only the eight compass values fit the single location
			/// byte.
			/// </summary>
			public enum CapLocation
			{
				North = 0x01,
				NorthEast = 0x02,
				East = 0x04,
				SouthEast = 0x08,
				South = 0x10,
				SouthWest = 0x20,
				West = 0x40,
				NorthWest = 0x80,
				Center = 0x100
			}

			public enum CapHeight
			{
				Any = 0x01,
				Top = 0x02,
				Middle = 0x04,
				Bottom = 0x08
			}
		}
	}

	internal class AmBXDeviceIoctls
	{
		private AmBXDeviceIoctls() {}

		internal static uint GetDeviceInfo
		{
			get
			{
				return SafeNativeMethods.CtlCode(3408);
			}
		}

		internal static uint GetCapabilityCount
		{
			get
			{
				return SafeNativeMethods.CtlCode(3409);
			}
		}

		internal static uint GetCapabilityInfo
		{
			get
			{
				return SafeNativeMethods.CtlCode(3410);
			}
		}

		internal static uint SetCapabilityInfo
		{
			get
			{
				return SafeNativeMethods.CtlCode(3411);
			}
		}
	}
}
