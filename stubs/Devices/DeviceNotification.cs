// Stand-in for user32 RegisterDeviceNotification / UnregisterDeviceNotification, i.e. for the
// Windows plug-and-play broadcast of WM_DEVICECHANGE, under Mono only: Zalvazo.Devices.dll.config
// maps user32.dll to libwinstub.so, whose RegisterDeviceNotification (stubs/native/user32_notify.c)
// calls Register here, since only managed code can post to Mono's own message queue. It watches
// the simulated devices (stubs/native/devices.c, through the same setupapi calls DeviceList makes)
// and posts WM_DEVICECHANGE with a DEV_BROADCAST_DEVICEINTERFACE to each registered window when a
// device file appears in or leaves the devices folder.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Zalvazo.Devices
{
	internal class DeviceNotification
	{
		static readonly object s_lock = new object();
		static readonly Dictionary<IntPtr, DeviceNotification> s_registered = new Dictionary<IntPtr, DeviceNotification>();
		static int s_next = 1;
		static Thread s_thread;

		IntPtr m_window;
		Guid m_guid;
		List<string> m_links;

		internal static IntPtr Register(IntPtr window, Guid guid)
		{
			DeviceNotification n = new DeviceNotification();
			n.m_window = window;
			n.m_guid = guid;
			n.m_links = Links(guid);
			lock (s_lock)
			{
				IntPtr handle = new IntPtr(s_next++);
				s_registered.Add(handle, n);
				if (s_thread == null)
				{
					s_thread = new Thread(Watch);
					s_thread.IsBackground = true;
					s_thread.Start();
				}
				return handle;
			}
		}

		internal static bool Unregister(IntPtr handle)
		{
			DeviceNotification n;
			lock (s_lock)
			{
				if (!s_registered.TryGetValue(handle, out n))
					return false;
				s_registered.Remove(handle);
			}
			return true;
		}

		static List<string> Links(Guid guid)
		{
			List<string> links = new List<string>();
			DeviceList list = new DeviceList(guid);
			list.EnumerateExistingDevices();
			foreach (Device device in list.Devices)
				links.Add(device.LinkName);
			return links;
		}

		static void Watch()
		{
			while (true)
			{
				Thread.Sleep(100);
				List<DeviceNotification> all;
				lock (s_lock)
					all = new List<DeviceNotification>(s_registered.Values);
				foreach (DeviceNotification n in all)
				{
					List<string> now = Links(n.m_guid);
					foreach (string link in now)
						if (!n.m_links.Contains(link))
							n.Post(NativeConstants.DBT_DEVICEARRIVAL, link);
					foreach (string link in n.m_links)
						if (!now.Contains(link))
							n.Post(NativeConstants.DBT_DEVICEREMOVECOMPLETE, link);
					n.m_links = now;
				}
			}
		}

		/// <summary>
		/// The broadcast is left allocated: the window reads it whenever it takes the message.
		/// </summary>
		void Post(int change, string link)
		{
			byte[] name = Encoding.Unicode.GetBytes(link + "\0");
			IntPtr p = Marshal.AllocHGlobal(28 + name.Length);
			Marshal.WriteInt32(p, 0, 28 + name.Length);
			Marshal.WriteInt32(p, 4, NativeConstants.DBT_DEVTYP_DEVICEINTERFACE);
			Marshal.WriteInt32(p, 8, 0);
			Marshal.Copy(m_guid.ToByteArray(), 0, new IntPtr(p.ToInt64() + 12), 16);
			Marshal.Copy(name, 0, new IntPtr(p.ToInt64() + 28), name.Length);

			// Mono's System.Windows.Forms posts to its own queue through XplatUI.PostMessage.
			Assembly forms = typeof(System.Windows.Forms.Control).Assembly;
			Type msg = forms.GetType("System.Windows.Forms.Msg");
			MethodInfo post = forms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage",
				BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null,
				new Type[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
			post.Invoke(null, new object[] { m_window, Enum.ToObject(msg, NativeConstants.WM_DEVICECHANGE),
											 new IntPtr(change), p });
		}
	}
}
