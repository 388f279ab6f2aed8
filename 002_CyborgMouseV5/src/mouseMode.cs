/*
 * Polls a DpiDevice for its DPI mode every 100 ms on a background thread and raises
 * MouseModeChanged with each reading, changed or not. The event runs on the dispatcher thread that
 * constructed the reader. Start and Stop steer the loop through m_modeThreadRun.
 */
using System;
using System.Windows.Controls;

using Zalvazo.Devices;

namespace CyborgMouse_V5
{
	class ReadMouseMode
	{
		public event System.EventHandler<MouseModeEventArgs> MouseModeChanged;

		/// <summary>
		/// Never shown; it is used only for the Dispatcher of the constructing thread.
		/// </summary>
		private Button m_threadSafeControl;
		private DpiDevice m_dpiDevice;
		private System.Threading.Thread m_modeThread;
		private bool m_modeThreadRun;

		delegate void SetMouseModeDelegate(int mode);
		SetMouseModeDelegate SetMouseMode_Call;

		public ReadMouseMode(DpiDevice device)
		{
			m_threadSafeControl = new Button();
			m_dpiDevice = device;

			SetMouseMode_Call = new SetMouseModeDelegate(ThreadSafe_SetMouseMode);
		}

		public void Start()
		{
			bool start = false;

			// A new thread starts only when none exists or the previous one has stopped or been told
			// to stop.
			if (m_modeThread == null)
			{
				start = true;
			}
			else if (!m_modeThreadRun || (m_modeThread.ThreadState & System.Threading.ThreadState.Stopped) != 0)
			{
				start = true;
			}

			if (start)
			{
				System.Threading.ThreadStart ts = new System.Threading.ThreadStart(ModeReadThread);
				m_modeThread = new System.Threading.Thread(ts);
				m_modeThread.IsBackground = true;

				m_modeThreadRun = true;
				m_modeThread.Start();
			}
		}

		public void Stop()
		{
			m_modeThreadRun = false;
		}

		private void ModeReadThread()
		{
			int delay = 100;
			int mode = -1;

			if (m_dpiDevice == null)
			{
				m_modeThreadRun = false;
			}

			// The identity check means that after a quick Stop then Start, the old thread exits
			// after its sleep and only the newest thread keeps polling.
			while (m_modeThreadRun && m_modeThread == System.Threading.Thread.CurrentThread)
			{
				System.Threading.Thread.Sleep(delay);

				mode = (int)m_dpiDevice.GetCurrentDpiMode();

				ThreadSafe_SetMouseMode(mode);

			}//while(m_modeThreadRun)
		}

		private void ThreadSafe_SetMouseMode(int mode)
		{
			if (!m_threadSafeControl.Dispatcher.CheckAccess())
			{
				// Invoke blocks polling until the handlers finish; the delegate reruns this method
				// on the UI thread, where the else branch raises the event.
				m_threadSafeControl.Dispatcher.Invoke(SetMouseMode_Call, mode );
			}
			else
			{
				//call changed
				if (MouseModeChanged != null)
				{
					MouseModeChanged(this, new MouseModeEventArgs((int)mode));
				}
			}
		}
	}


	class MouseModeEventArgs : EventArgs
	{
		private int m_mode;
		public MouseModeEventArgs(int Mode)
		{
			m_mode = Mode;
		}

		public int Mode
		{
			get { return m_mode; }
		}

	}
}
