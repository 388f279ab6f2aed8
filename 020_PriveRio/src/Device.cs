/*
 * Wraps one device reached through a Windows device path: the constructor asks the device for its
 * product string and parses the vendor and product IDs out of the path, and the I/O methods send
 * control requests to it. Each request opens a fresh handle with OpenDevice, issues
 * DeviceIoControl and closes the handle again, so no handle is held between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalvazo.Devices
{
	/// <summary>
	/// A class that represents a Zalvazo Device
	/// </summary>
	public class Device
	{
		#region Private Data Members
		/// <summary>
		/// Both IDs stay zero unless the link holds a parsable VID_ or PID_ hex field.
		/// </summary>
		short m_vid;
		short m_pid;
		string m_link;
		string m_name;
		#endregion
		#region Public Methods
		/// <summary>
		/// The device link name. This name identifies the device
		/// uniquely in the Windows operating system.
		/// </summary>
		public string LinkName
		{
			get 
			{
				return m_link;
			}
		}

		/// <summary>
		/// Gets the link name of the device without the interface guid.
		/// </summary>
		public string LinkNameNoInterface
		{
			get
			{
				// The link must contain '#'; otherwise LastIndexOf gives -1 and Remove throws. For
				// "\\?\USB#VID_1234&PID_5678#ABC#{guid}" the result is
				// "\\?\USB#VID_1234&PID_5678#ABC".
				int pos = m_link.LastIndexOf('#');
				return m_link.Remove(pos);
			}
		}

		/// <summary>
		/// The device firmware friendly name
		/// </summary>
		public string FriendlyName
		{
			get { return m_name; }
		}

		/// <summary>
		/// The device vendor identifier
		/// </summary>
		public short Vid
		{
			get { return m_vid; }
		}

		/// <summary>
		/// The device PID
		/// </summary>
		public short Pid
		{
			get { return m_pid; }
		}

		public override string ToString()
		{
			return m_link;
		}

		/// <summary>
		/// Gets the device interface GUID
		/// </summary>
		public static Guid InterfaceGuid
		{
			get { return Guid.Empty; }
		}
		#endregion
		#region Internal Methods
		/// <summary>
		/// The friendly name falls back to the link itself when the product string request fails or
		/// the device cannot be opened.
		/// </summary>
		public Device(string link)
		{
			m_link = link;
			m_name = link;
					
			byte[] desc = new byte[300];
			if (SendIoctl(DeviceIoctls.GetProductString, new byte[0], 0, desc, desc.Length))
			{
				// The whole 300-byte buffer decodes to 150 UTF-16 characters, and RemoveNulls cuts
				// the text at the first null so unused buffer space is dropped.
				m_name = Helper.RemoveNulls(Encoding.Unicode.GetString(desc));
			}

			// For "\\?\USB#VID_1234&PID_5678#ABC#{guid}", data[1] is "VID_1234&PID_5678", giving
			// Vid 0x1234 and Pid 0x5678; links with two or fewer '#' parts are not parsed.
			string[] data = link.Split('#');
			if (data.Length > 2)
			{
				string[] dataString = data[1].Split('&');
				if (dataString.Length > 0)
				{
					foreach (string str in dataString)
					{
						if (str.StartsWith("VID_", StringComparison.InvariantCultureIgnoreCase))
						{
							// The digits are read as hex without a prefix; when TryParse fails it
							// sets the out field to 0.
							short.TryParse(str.Substring(4), 
								   NumberStyles.HexNumber, 
								   CultureInfo.CurrentCulture, 
								   out m_vid);
						}
						
						if (str.StartsWith("PID_", StringComparison.InvariantCultureIgnoreCase))
						{
							short.TryParse(str.Substring(4), 
								   NumberStyles.HexNumber, 
								   CultureInfo.CurrentCulture, 
								   out m_pid);
						}

					}
				}
			}

		}

		public bool
		SendIoControl(bool read, byte wValueLowByte, byte wValueHighByte, byte wIndexLowByte,
					  byte wIndexHighByte, byte[] output, int outputSize)
		{
			// Read and write requests differ only by this code, the write code being one higher.
			uint code = 0x222BC4;
			if (!read)
			{
				code++;
			}

			// wIndex goes first, then wValue, each low byte first: wIndex 0x0102 and wValue 0x0304
			// give the bytes 02 01 04 03.
			byte[] inData = new byte[4];
			inData[0] = wIndexLowByte;
			inData[1] = wIndexHighByte;
			inData[2] = wValueLowByte;
			inData[3] = wValueHighByte;

			return SendIoctl(code, inData, 4, output, outputSize);

		}

		/// <summary>
		/// Returns false both when the device cannot be opened and when DeviceIoControl fails; the
		/// count of returned bytes is not passed back.
		/// </summary>
		internal bool SendIoctl(uint code, byte[] input, int insize, byte[] output, int outsize)
		{
			bool bRet = false;
			IntPtr hDev = OpenDevice(m_link);
			if (hDev != IntPtr.Zero)
			{
				int br = 0;
				bRet = SafeNativeMethods.DeviceIoControl(hDev, 
														 code,
														 input,
														 insize,
														 output,
														 outsize, 
														 out br,
														 IntPtr.Zero);
				if (!bRet)
				{
					Marshal.GetLastWin32Error();
				}
				SafeNativeMethods.CloseHandle(hDev);
			}
			return bRet;
		}
		#endregion

		#region Private Methods
		public static IntPtr OpenDevice(string linkName)
		{
			IntPtr ret = SafeNativeMethods.CreateFile(linkName, -2147483648, 3, IntPtr.Zero, 3, 0,
													  IntPtr.Zero);
			// CreateFile reports failure as -1; the fallback path is tried next, and if it fails
			// too the result becomes IntPtr.Zero, which is the only failure value callers test
			// for.
			if (ret != IntPtr.Zero && ret.ToInt32() == -1)
			{
				ret = SafeNativeMethods.CreateFile(@"\\.\ZalvazoLegacyDevice", -2147483648, 3, IntPtr.Zero, 3, 
													0,IntPtr.Zero);
				if (ret != IntPtr.Zero && ret.ToInt32() == -1)
				{
					ret = IntPtr.Zero;
				}
			}
			return ret;
		}
		#endregion
	}
}
