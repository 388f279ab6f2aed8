/*
 * Runs one worker thread per device that repeatedly issues an overlapped WaitForStringCommand
 * request and waits for either its completion or a stop signal. Each completed request yields a
 * GUID and a UTF-16 string, raised through OnStringCommandEvent on the worker thread. StartThread
 * creates the thread once; StopThread sets the stop event, which ends the loop so the thread can
 * close the device handle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;

namespace Zalvazo.Devices
{
	internal class MagicBusDevice
	{
		internal static Guid Guid
		{
			get { return new Guid("38F61263-E2E0-11D5-8CD5-A2FB81D5B80A"); }
		}
		/// <summary>
		/// Stop signal; it is the first handle in the wait array, so wait result WAIT_OBJECT_0
		/// means stop.
		/// </summary>
		AutoResetEvent m_event = new AutoResetEvent(false);

		internal MagicBusDevice(Device device)
		{
			m_device = device;
		}
		internal Device Device
		{
			get { return m_device; }
		}
		internal void StartThread()
		{
			if (m_thread == null)
			{
				m_thread = new Thread(OnThreadProc);
				m_thread.Start();
			}
		}
		internal void StopThread()
		{
			if (m_thread != null)
			{
				m_event.Set();
				m_thread = null;
			}
		}
		internal event EventHandler<StringCommandEventArgs> OnStringCommandEvent;
		internal void OnThreadProc()
		{
			if (m_device != null)
			{
				IntPtr op =
					SafeNativeMethods.CreateFile(m_device.LinkName,
												 -2147483648,
												 (int)(NativeConstants.FILE_SHARE_READ | NativeConstants.FILE_SHARE_WRITE),
												 IntPtr.Zero, NativeConstants.OPEN_EXISTING,
												 NativeConstants.FILE_FLAG_OVERLAPPED, IntPtr.Zero);

				if (op != IntPtr.Zero)
				{
					GCHandle outputPin = new GCHandle();
					while (true)
					{
						AutoResetEvent waitForOverlapped = new AutoResetEvent(false);
						NativeOverlapped overlapped = new NativeOverlapped();
						overlapped.EventHandle = waitForOverlapped.SafeWaitHandle.DangerousGetHandle();

						byte[] input = new byte[0];
						byte[] output = new byte[512];
						// The output buffer is pinned so the driver writes to a fixed address
						// while the overlapped request is pending.
						outputPin = GCHandle.Alloc(output, GCHandleType.Pinned);
						int bytesReturned = 0;
						SafeNativeMethods.DeviceIoControl(op, MagicBusIoctls.WaitForStringCommand, input,
															   input.Length, output, output.Length,
															   out bytesReturned, ref overlapped);
						IntPtr[] WaitOn = new IntPtr[] { m_event.SafeWaitHandle.DangerousGetHandle(), overlapped.EventHandle };
						// Waits without a timeout until either handle is signalled; waitAll false
						// means one is enough.
						uint result = SafeNativeMethods.WaitForMultipleObjects(2, WaitOn, false, uint.MaxValue);
						if (result == NativeConstants.WAIT_OBJECT_0)
						{
							break;
						}
						else if (result == NativeConstants.WAIT_OBJECT_0 + 1)
						{
							outputPin.Free();
							// The reply layout is a 16-byte GUID, four skipped bytes, then text:
							// the remaining 492 bytes decode to 246 UTF-16 characters, trailing
							// nulls included.
							byte[] data = new byte[16];
							int i;
							for (i = 0; i < data.Length; i++)
							{
								data[i] = output[i];
							}
							Guid g = new Guid(data);
							byte[] strData = new byte[output.Length - 16 - 4];
							for (i = 0; i < strData.Length; i++)
							{
								strData[i] = output[i + 16 + 4];
							}
							string str = Encoding.Unicode.GetString(strData);
							if (OnStringCommandEvent != null)
							{
								OnStringCommandEvent(this, new StringCommandEventArgs(g, str));
							}
						}

					}
					SafeNativeMethods.CloseHandle(op);
					if (outputPin.IsAllocated)
					{
						outputPin.Free();
					}
				}
			}
		}
		Device m_device;
		Thread m_thread;
	}

	internal class MagicBusIoctls
	{
		private MagicBusIoctls() { }

		internal static uint WaitForStringCommand
		{
			get { return SafeNativeMethods.CtlCode(2060); }
		}

	}
}
