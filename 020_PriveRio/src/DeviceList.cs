/*
 * Keeps a collection of devices exposing one device interface class and raises events as they
 * appear and disappear. EnumerateExistingDevices walks the present devices through SetupAPI and
 * builds a device path for each, while WndProcHook reacts to WM_DEVICECHANGE arrival and removal
 * messages that reach a window after RegisterForChanges, or the hidden window that StartListen
 * creates on its own thread. The class adds devices only through AddNewDevice, which skips paths
 * already held, so a device found by enumeration and announced again is added once. The
 * notification handle lives in m_notify and is released by UnregisterForChanges, Dispose or the
 * finalizer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;


namespace Zalvazo.Devices
{
	public class DeviceChangeEventArgs : EventArgs
	{
		private Device m_device;
		private bool m_added;

		public DeviceChangeEventArgs(Device device, bool added)
		{
			m_device = device;
			m_added = added;
		}

		public Device Device
		{
			get { return m_device; }
		}

		public bool Added
		{
			get { return m_added; }
		}
	}

	/// <summary>
	/// This class enumerates and watches for connected and disconnected devices.
	/// </summary>
	public sealed class DeviceList : IDisposable
	{
		/// <summary>
		/// Raised by AddNewDevice after the device is already in the collection, on whichever
		/// thread delivered the enumeration or the message.
		/// </summary>
		public event EventHandler<DeviceChangeEventArgs> OnDeviceAdded;
		public event EventHandler<DeviceChangeEventArgs> OnDeviceRemoved;

		/// <summary>
		/// Gets the list of added devices.
		/// </summary>
		public Collection<Device> Devices
		{
			get { return m_devices; }
		}
		/// <summary>
		/// Holds each device once, keyed by its upper-cased link name.
		/// </summary>
		readonly Collection<Device> m_devices = new Collection<Device>();

		/// <summary>
		/// Creates a device list object that listens for devices with a certain GUID
		/// </summary>
		public DeviceList(Guid guid)
		{
			m_guid = guid;
		}
		/// <summary>
		/// Creates a device list object that listens for devices with a certain GUID
		/// </summary>
		public DeviceList(string guid)
		{
			// The string must be in a format Guid accepts, or the constructor throws.
			m_guid = new Guid(guid);
		}
		public void Dispose()
		{
			// The finalizer is suppressed because the notification handle is released here.
			GC.SuppressFinalize(this);
			UnregisterForChanges();
		}
		~DeviceList()
		{
			UnregisterForChanges();
		}
		/// <summary>
		/// Enumerate all devices with this class device interface
		/// </summary>
		public void EnumerateExistingDevices()
		{
			// Asks only for devices currently present that expose the interface class in m_guid.
			IntPtr hDev = SafeNativeMethods.SetupDiGetClassDevs(ref m_guid, IntPtr.Zero, IntPtr.Zero,
																NativeConstants.DIGCF_PRESENT |
																NativeConstants.DIGCF_DEVICEINTERFACE);

			if (hDev != IntPtr.Zero)
			{
				uint index = 0;
				// The index grows until SetupAPI reports ERROR_NO_MORE_ITEMS; any other
				// enumeration error is thrown as a Win32Exception.
				while (true)
				{
					SafeNativeMethods.SP_DEVICE_INTERFACE_DATA info = new SafeNativeMethods.SP_DEVICE_INTERFACE_DATA();
					info.cbSize = (uint)Marshal.SizeOf(typeof(SafeNativeMethods.SP_DEVICE_INTERFACE_DATA));
					uint retVal = SafeNativeMethods.SetupDiEnumDeviceInterfaces(hDev, IntPtr.Zero, ref m_guid,
																				index, ref info);
					if (retVal == 0)
					{
						int error = Marshal.GetLastWin32Error();
						if (error == NativeConstants.ERROR_NO_MORE_ITEMS)
						{
							break;
						}
						throw new Win32Exception(error);
					}
					uint requiredSize = 0;
					SafeNativeMethods.SP_DEVINFO_DATA devInfo = new SafeNativeMethods.SP_DEVINFO_DATA();
					devInfo.cbSize = (uint)Marshal.SizeOf(typeof(SafeNativeMethods.SP_DEVINFO_DATA));
					// Called with no buffer only to fill devInfo, so ERROR_INSUFFICIENT_BUFFER is
					// the expected result and is not treated as an error.
					retVal = SafeNativeMethods.SetupDiGetDeviceInterfaceDetail(hDev, ref info, IntPtr.Zero, 0,
																			   out requiredSize, ref devInfo);
					if (retVal == 0)
					{
						int error = Marshal.GetLastWin32Error();
						if (error != NativeConstants.ERROR_INSUFFICIENT_BUFFER)
						{
							throw new Win32Exception(error);
						}
					}
					// The buffer holds up to 260 characters, and the size is passed both as the
					// capacity and as the required-size output.
					uint sizeDevInstanceStr = 260;
					StringBuilder devStr = new StringBuilder(260);
					retVal = SafeNativeMethods.SetupDiGetDeviceInstanceId(hDev, ref devInfo, devStr,
																		  sizeDevInstanceStr, ref sizeDevInstanceStr);
					if (retVal == 0)
					{
						int error = Marshal.GetLastWin32Error();
						throw new Win32Exception(error);
					}
					// An instance ID "USB\VID_1234&PID_5678\ABC" becomes
					// "\\?\USB#VID_1234&PID_5678#ABC#{guid}"; upper-casing it matches the form
					// ExtractLink produces, so both paths compare equal in AddNewDevice and on
					// removal.
					string str = @"\\?\" +
								 devStr.ToString().Replace('\\', '#') + 
								 @"#{" + m_guid + @"}";

					AddNewDevice(str.ToUpper(CultureInfo.CurrentCulture));

					index++;
				}
				SafeNativeMethods.SetupDiDestroyDeviceInfoList(hDev);
			}
		}
		/// <summary>
		/// Start listening for device changes
		/// </summary>
		public void RegisterForChanges(IntPtr wnd)
		{
			// A zero window handle is ignored and leaves m_notify unchanged.
			if (wnd != IntPtr.Zero)
			{
				SafeNativeMethods.DEV_BROADCAST_DEVICEINTERFACE devInt = new SafeNativeMethods.DEV_BROADCAST_DEVICEINTERFACE();
				devInt.dbcc_size = Marshal.SizeOf(typeof(SafeNativeMethods.DEV_BROADCAST_DEVICEINTERFACE));
				devInt.dbcc_devicetype = (int)NativeConstants.DBT_DEVTYP_DEVICEINTERFACE;
				devInt.dbcc_classguid = m_guid;
				m_notify = SafeNativeMethods.RegisterDeviceNotification(wnd, ref devInt, 0);
			}
		}
		/// <summary>
		/// Unregister for device change events
		/// </summary>
		public void UnregisterForChanges()
		{
			if (m_notify != IntPtr.Zero)
			{
				SafeNativeMethods.UnregisterDeviceNotification(m_notify);
				m_notify = IntPtr.Zero;
			}
		}
		/// <summary>
		/// Start listening for device changes without a window of the caller's: a hidden window
		/// on a thread of its own takes the notifications. The events are raised on that thread.
		/// </summary>
		public void StartListen()
		{
			// A second call is a no-op while a listener thread exists.
			if (m_listenThread != null)
				return;
			m_listening = true;
			// StartListen blocks on this event until the hidden window is registered, so
			// notifications are already flowing when it returns.
			ManualResetEvent ready = new ManualResetEvent(false);
			m_listenThread = new Thread(delegate()
			{
				// The window is created on the listener thread so its messages are pumped by the
				// loop below.
				ListenWindow window = new ListenWindow(this);
				RegisterForChanges(window.Handle);
				ready.Set();
				// Messages are pumped about every 50 ms until StopListen clears the flag, which is
				// volatile so the change is seen here.
				while (m_listening)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				// Unregistering and destroying the window happen on the thread that created them.
				UnregisterForChanges();
				window.Dispose();
			});
			// A background thread does not keep the process alive if StopListen is never called.
			m_listenThread.IsBackground = true;
			m_listenThread.Start();
			ready.WaitOne();
		}
		/// <summary>
		/// Stop listening for device changes
		/// </summary>
		public void StopListen()
		{
			if (m_listenThread == null)
				return;
			m_listening = false;
			// Join waits for the current loop pass to finish and for the window to be disposed.
			m_listenThread.Join();
			m_listenThread = null;
		}
		/// <summary>
		/// Only WM_DEVICECHANGE arrivals and complete removals act; other messages and event types
		/// are ignored.
		/// </summary>
		public void WndProcHook(int msg, int wparam, IntPtr lparam)
		{
			if (msg == NativeConstants.WM_DEVICECHANGE)
			{
				if (wparam == NativeConstants.DBT_DEVICEARRIVAL)
				{
					string name = Helper.RemoveNulls(ExtractLink(lparam));
					// The name is null when the broadcast is not a device interface broadcast.
					if (name != null)
					{
						AddNewDevice(name);
					}
				}
				else if (wparam == NativeConstants.DBT_DEVICEREMOVECOMPLETE)
				{
					string name = Helper.RemoveNulls(ExtractLink(lparam));

					foreach (Device device in m_devices)
					{
						if (device.LinkName == name)
						{
							// The loop must end right after Remove, since continuing a foreach
							// over a changed collection throws; only the first matching device is
							// removed.
							m_devices.Remove(device);
							if (OnDeviceRemoved != null)
							{
								OnDeviceRemoved(this, new DeviceChangeEventArgs(device, false));
							}
							break;
						}
					}
				}
			}
		}

		#region Private Methods
		/// <summary>
		/// Copies the bytes from offset 28 up to two bytes short of dbcc_size and decodes them as
		/// UTF-16: a dbcc_size of 130 gives 100 bytes, or 50 characters. The result is upper-cased
		/// to match the paths built by EnumerateExistingDevices.
		/// </summary>
		private static string ExtractLink(IntPtr intPtr)
		{
			SafeNativeMethods.DEV_BROADCAST_HDR header = 
				(SafeNativeMethods.DEV_BROADCAST_HDR)(Marshal.PtrToStructure(intPtr, 
				  typeof(SafeNativeMethods.DEV_BROADCAST_HDR)));

			if (header.dbch_devicetype == NativeConstants.DBT_DEVTYP_DEVICEINTERFACE)
			{
				SafeNativeMethods.DEV_BROADCAST_DEVICEINTERFACE devIf =
					(SafeNativeMethods.DEV_BROADCAST_DEVICEINTERFACE)(Marshal.PtrToStructure(intPtr,
					 typeof(SafeNativeMethods.DEV_BROADCAST_DEVICEINTERFACE)));
				byte[] link = new byte[devIf.dbcc_size - 30];

				int i;
				for (i = 0; i < link.Length; i++)
				{
					link[i] = Marshal.ReadByte(intPtr, i + 28);
				}

				string str = Encoding.Unicode.GetString(link);
				return str.ToUpper(CultureInfo.CurrentCulture);
			}
			return null;
		}

		/// <summary>
		/// Returns false without raising an event when the exact link is already held; creating a
		/// Device opens the device once to read its product string.
		/// </summary>
		private bool AddNewDevice(string link)
		{
			foreach (Device device in m_devices)
			{
				if (device.LinkName == link)
					return false;
			}
			Device dev = new Device(link);
			m_devices.Add(dev);
			if (OnDeviceAdded != null)
			{
				OnDeviceAdded(this, new DeviceChangeEventArgs(dev, true));
			}
			return true;
		}
		#endregion
		
		/// <summary>
		/// Zero whenever no notification registration is active.
		/// </summary>
		private IntPtr m_notify;
		private Guid m_guid;
		private Thread m_listenThread;
		private volatile bool m_listening;

		/// <summary>
		/// The hidden window of StartListen: it hands WM_DEVICECHANGE to the list.
		/// </summary>
		private sealed class ListenWindow : Control
		{
			private readonly DeviceList m_list;

			public ListenWindow(DeviceList list)
			{
				m_list = list;
			}

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == NativeConstants.WM_DEVICECHANGE)
				{
					// The list only sees WM_DEVICECHANGE; every message still reaches the base
					// handler afterwards.
					m_list.WndProcHook(m.Msg, m.WParam.ToInt32(), m.LParam);
				}
				base.WndProc(ref m);
			}
		}
	}
}
