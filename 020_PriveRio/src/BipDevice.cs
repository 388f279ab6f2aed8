namespace Zalvazo.Devices
{
	/// <summary>
	/// A BIP panel: 24 lenses, each off, green, amber or red, and their brightness. Both go to
	/// the panel as HID feature reports.
	/// </summary>
	public class BipDevice
	{
		public enum LensColour
		{
			Off = 0,
			GREEN = 1,
			RED = 2,
			AMBER = 3
		}

		#region Private Data Members
		Device m_device;

		// The colour report holds a green and a red bit for each lens: bytes 1-3 carry the green
		// bits and bytes 4-6 the red bits, lens 0 in the lowest bit. Amber lights both.
		const byte ColourReport = 0xB2;
		const byte BrightnessReport = 0xB1;
		const int Lenses = 24;
		#endregion

		#region Public Methods
		public BipDevice(Device device)
		{
			m_device = device;
		}

		public Device Device
		{
			get { return m_device; }
		}

		/// <summary>
		/// A colour packet with every lens off
		/// </summary>
		public static byte[] CreateColourDataPacket()
		{
			byte[] packet = new byte[1 + 2 * Lenses / 8];
			packet[0] = ColourReport;
			return packet;
		}

		public static void SetLedColourData(byte[] packet, int lens, LensColour colour)
		{
			int green = 1 + lens / 8;
			int red = green + Lenses / 8;
			byte bit = (byte)(1 << (lens % 8));

			packet[green] = (byte)((packet[green] & ~bit) | (((int)colour & 1) != 0 ? bit : 0));
			packet[red] = (byte)((packet[red] & ~bit) | (((int)colour & 2) != 0 ? bit : 0));
		}

		public bool SendColourData(byte[] packet)
		{
			return SendFeature(packet);
		}

		/// <summary>
		/// Brightness from 0 (dark) to 100.
		/// </summary>
		public bool SendLedBrightness(int brightness)
		{
			return SendFeature(new byte[] { BrightnessReport, (byte)brightness });
		}
		#endregion

		#region Private Methods
		private bool SendFeature(byte[] report)
		{
			bool ret = false;
			HidDevice dev = new HidDevice();
			if (dev.Open(m_device))
			{
				ret = dev.SetFeature(report);
				dev.Close();
			}
			return ret;
		}
		#endregion
	}
}
