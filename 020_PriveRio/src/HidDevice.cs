/*
 * Wraps a Win32 handle to a HID device, opened from a Device's link name. Read, Write, GetFeature
 * and SetFeature act only while that handle is valid; otherwise they do nothing, and the feature
 * calls return false. Open also caches the vendor and product IDs and the input, output and
 * feature report lengths, which stay 0 if those queries fail. Close or Dispose releases the handle
 * and resets every cached value.
 */
using System;

namespace Zalvazo.Devices
{
	public class HidDevice : IDisposable
	{
		private Device m_device;

		private ushort m_vid;
		private ushort m_pid;
		private ushort m_input_length;
		private ushort m_output_length;
		private ushort m_feature_length;

		public static Guid InterfaceGuid 
		{
			get
			{
				Guid guid;
				SafeNativeMethods.HidD_GetHidGuid(out guid);
				return guid;
			}
		}
		
		/// <summary>
		/// Zero means not open; -1, the Win32 invalid-handle value, is also treated as not open
		/// everywhere.
		/// </summary>
		private IntPtr m_handle = IntPtr.Zero;

		public HidDevice()
		{
		}

		public void Dispose()
		{
			Close();
		}

		public bool Open(Device device)
		{
			// Closing first lets one instance be reopened on another device without keeping the
			// earlier handle.
			Close();
			m_device = device;
			m_handle = Device.OpenDevice(device.LinkName);
			// Open returns true once the handle is valid, even if the attribute or capability
			// queries below fail.
			if (m_handle != IntPtr.Zero && m_handle.ToInt32() != -1) {

				//Get Attributes
				SafeNativeMethods.HIDD_ATTRIBUTES attrib = new SafeNativeMethods.HIDD_ATTRIBUTES();
				// HidD_GetAttributes needs Size set to the marshalled size of the structure before
				// the call.
				attrib.Size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(SafeNativeMethods.HIDD_ATTRIBUTES));
				if (SafeNativeMethods.HidD_GetAttributes(m_handle, ref attrib)) {
					m_vid = attrib.VendorID;
					m_pid = attrib.ProductID;
				}

				//Get the reportlengths
				IntPtr ptr = IntPtr.Zero;
				if (SafeNativeMethods.HidD_GetPreparsedData(m_handle, out ptr)) {
					SafeNativeMethods.HIDP_CAPS caps = new SafeNativeMethods.HIDP_CAPS();
					// Only HIDP_STATUS_SUCCESS counts as success; otherwise the report lengths stay 0.
					if (SafeNativeMethods.HidP_GetCaps(ptr, ref caps) == NativeConstants.HIDP_STATUS_SUCCESS) {
						m_input_length = caps.InputReportByteLength;
						m_output_length = caps.OutputReportByteLength;
						m_feature_length = caps.FeatureReportByteLength;
					}
					// Only the three lengths are kept, so the preparsed data is freed as soon as
					// they are copied.
					SafeNativeMethods.HidD_FreePreparsedData(ptr);
				}

				return true;
			}
			return false;
		}

		public void Close()
		{
			// Calling this again, or on an instance never opened, does nothing.
			if (m_handle != IntPtr.Zero && m_handle.ToInt32() != -1) {
				SafeNativeMethods.CloseHandle(m_handle);
				m_handle = IntPtr.Zero;

				m_device = null;
				m_vid = 0;
				m_pid = 0;
				m_input_length = 0;
				m_output_length = 0;
				m_feature_length = 0;
			}
		}

		public int Vid
		{
			get { return m_vid; }
		}

		public int Pid
		{
			get { return m_pid; }
		}

		public int InputLength
		{
			get { return m_input_length; }
		}

		public int OutputLength
		{
			get { return m_output_length; }
		}

		public int FeatureLength
		{
			get { return m_feature_length; }
		}

		public void Read(byte[] buffer)
		{
			int read;
			if (m_handle != IntPtr.Zero && m_handle.ToInt32() != -1) {
				// The read is synchronous (no OVERLAPPED) and asks for buffer.Length bytes; the
				// count actually read is not returned.
				if (!SafeNativeMethods.ReadFile(m_handle, buffer, buffer.Length, out read, IntPtr.Zero)) {
					System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				}
			}
		}

		public void Write(byte[] buffer)
		{
			int write;
			if (m_handle != IntPtr.Zero && m_handle.ToInt32() != -1) {
				if (!SafeNativeMethods.WriteFile(m_handle, buffer, buffer.Length, out write, IntPtr.Zero)) {
					System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				}
			}
		}

		public bool GetFeature(byte[] buffer)
		{
			bool ret = false;
			if (m_handle != IntPtr.Zero && m_handle.ToInt32() != -1) {
				// buffer.Length is passed as the report size; under the HID API byte 0 of the
				// buffer is the report ID.
				if (!SafeNativeMethods.HidD_GetFeature(m_handle, buffer, buffer.Length)) {
					System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				} else
					ret = true;
			}
			return ret;
		}

		public bool SetFeature(byte[] buffer)
		{
			bool ret = false;
			if (m_handle != IntPtr.Zero && m_handle.ToInt32() != -1) {
				if (!SafeNativeMethods.HidD_SetFeature(m_handle, buffer, buffer.Length)) {
					System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				} else 
					ret = true;
			}
			return ret;
		}

	}
}
