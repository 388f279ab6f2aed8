namespace Zalvazo.Devices
{
	/// <summary>
	/// A DPI setting: the resolution of the X and Y axes
	/// </summary>
	public class DpiPair
	{
		int m_x;
		int m_y;

		public DpiPair()
		{
		}

		public DpiPair(int x, int y)
		{
			m_x = x;
			m_y = y;
		}

		public int X
		{
			get { return m_x; }
			set { m_x = value; }
		}

		public int Y
		{
			get { return m_y; }
			set { m_y = value; }
		}
	}

	/// <summary>
	/// The DPI settings of a mouse: one DpiPair per mode (1-4), the current mode and the
	/// precision (aim) resolution. They go to the mouse as vendor requests; Commit stores them in
	/// the mouse, Reset brings back its factory settings.
	/// </summary>
	public class DpiDevice
	{
		#region Private Data Members
		Device m_device;

		// Vendor requests, sent as wIndex; the mode goes in wValue.
		const byte DpiX = 1;
		const byte DpiY = 2;
		const byte CurrentMode = 3;
		const byte PrecisionXRequest = 4;
		const byte PrecisionYRequest = 5;
		const byte CommitRequest = 6;
		const byte ResetRequest = 7;
		#endregion

		#region Public Methods
		public DpiDevice(Device device)
		{
			m_device = device;
		}

		public string LinkName
		{
			get { return m_device.LinkName; }
		}

		/// <summary>
		/// The DPI of a mode (1-4), or null when the mouse does not answer.
		/// </summary>
		public DpiPair MouseDpi(int mode)
		{
			int x = Read(DpiX, mode);
			int y = Read(DpiY, mode);
			if (x < 0 || y < 0)
			{
				return null;
			}
			return new DpiPair(x, y);
		}

		public void MouseDpi(int mode, DpiPair dpi)
		{
			Write(DpiX, mode, dpi.X);
			Write(DpiY, mode, dpi.Y);
		}

		/// <summary>
		/// The DPI of a slot, counted from 0 (slot 0 is mode 1).
		/// </summary>
		public DpiPair Dpi(int slot)
		{
			return MouseDpi(slot + 1);
		}

		public void Dpi(int slot, DpiPair dpi)
		{
			MouseDpi(slot + 1, dpi);
		}

		/// <summary>
		/// The mode the mouse is in (1-4), or -1 when it does not answer.
		/// </summary>
		public int GetCurrentDpiMode()
		{
			return Read(CurrentMode, 0);
		}

		public void SetCurrentDpiMode(int mode)
		{
			Write(CurrentMode, 0, mode);
		}

		/// <summary>
		/// Negative when the mouse does not answer.
		/// </summary>
		public int PrecisionX
		{
			get { return Read(PrecisionXRequest, 0); }
			set { Write(PrecisionXRequest, 0, value); }
		}

		public int PrecisionY
		{
			get { return Read(PrecisionYRequest, 0); }
			set { Write(PrecisionYRequest, 0, value); }
		}

		public void Commit()
		{
			Write(CommitRequest, 0, 0);
		}

		public void Reset()
		{
			Write(ResetRequest, 0, 0);
		}
		#endregion

		#region Private Methods
		private int Read(byte request, int wValue)
		{
			byte[] data = new byte[2];
			if (!m_device.SendIoControl(true, (byte)wValue, 0, request, 0, data, data.Length))
			{
				return -1;
			}
			return data[0] | (data[1] << 8);
		}

		private bool Write(byte request, int wValue, int value)
		{
			byte[] data = new byte[] { (byte)value, (byte)(value >> 8) };
			return m_device.SendIoControl(false, (byte)wValue, 0, request, 0, data, data.Length);
		}
		#endregion
	}
}
