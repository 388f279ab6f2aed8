/*
 * Pairs a DeviceList for the MagicBusDevice interface class with one MagicBusDevice worker per
 * connected device and forwards the workers' string commands through a single OnStringCommand
 * event. Create subscribes to additions and removals before enumerating, so devices already
 * present also get a worker; a window handle, if given, receives change notifications that its
 * owner must pass to WndProcHook. Destroy and Dispose signal every worker to stop and empty the
 * list.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Zalvazo.Devices
{
	public class StringCommandEventArgs : EventArgs
	{
		Guid m_id;
		string m_command;
		public StringCommandEventArgs(Guid id, string command)
		{
			m_id = id;
			m_command = command;
		}
		public Guid Id
		{
			get { return m_id; }
		}
		public string Command
		{
			get { return m_command; }
		}
	}
	public class MagicBus : IDisposable
	{
		public event EventHandler<StringCommandEventArgs> OnStringCommand;

		DeviceList m_devices = new DeviceList(MagicBusDevice.Guid);
		List<MagicBusDevice> m_bus = new List<MagicBusDevice>();
		public MagicBus() { }
		public void Create(IntPtr handle)
		{
			m_devices.OnDeviceAdded += new EventHandler<DeviceChangeEventArgs>(OnDeviceAdded);
			m_devices.OnDeviceRemoved += new EventHandler<DeviceChangeEventArgs>(OnDeviceRemoved);
			if (handle != IntPtr.Zero)
			{
				m_devices.RegisterForChanges(handle);
			}			
			m_devices.EnumerateExistingDevices();
		}
		public void Destroy()
		{
			foreach (MagicBusDevice bus in m_bus)
			{
				bus.StopThread();
			}
			m_bus.Clear();
		}
		public void WndProcHook(ref  System.Windows.Forms.Message msg)
		{
			m_devices.WndProcHook(msg.Msg, (int)msg.WParam, (IntPtr)msg.LParam);
		}
		#region Private Methods
		internal void OnDeviceAdded(object sender, DeviceChangeEventArgs e)
		{
			// The worker thread starts before the device joins the list, and its string commands
			// are raised on that worker's thread.
			MagicBusDevice dev = new MagicBusDevice(e.Device);
			dev.OnStringCommandEvent += new EventHandler<StringCommandEventArgs>(OnStringCommandImpl);
			dev.StartThread();
			m_bus.Add(dev);
		}
		internal void OnDeviceRemoved(object sender, DeviceChangeEventArgs e)
		{
			foreach (MagicBusDevice dev in m_bus)
			{
				// Matching is by reference, which works because DeviceList passes the same Device
				// object to both its added and its removed events.
				if (dev.Device == e.Device)
				{
					dev.StopThread();
					m_bus.Remove(dev);
					break;
				}
			}
		}
		internal void OnStringCommandImpl(object sender, StringCommandEventArgs args)
		{
			if (OnStringCommand != null)
			{
				OnStringCommand(this, args);
			}
		}
		#endregion
		#region IDisposable Members
		public void Dispose()
		{
			Destroy();
		}
		#endregion
	}

	public sealed class MagicBusEvents
	{
		private MagicBusEvents() { }
		/// <summary>
		/// Magic Work application launch event
		/// </summary>
		public static Guid AppLaunch
		{
			get
			{
				return new Guid("C9A025F1-B461-4e9d-A60A-911E02E080EB");
			}
		}

	}

}
