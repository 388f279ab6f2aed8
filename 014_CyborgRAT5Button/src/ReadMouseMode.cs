using System;
using System.Linq;
using System.Windows;
using Events = Zalvazo.ProfileEvents;
using System.Windows.Controls;
using System.Threading;
using Devices = Zalvazo.Devices;
using System.Diagnostics;

namespace CyborgRAT_5Button
{
    /// <summary>
    /// This class represents the reading of the mouse modes. We interface to the mouse here so that we can listen for a mouse event,
    /// yet keep this small portion of the interface to the mouse off of the main apps thread.
    /// </summary>
    class ReadMouseMode
    {
        /// <summary>
        /// The main constructor for this class. We just need an instance of device so that we can communicate down to it.
        /// </summary>
        /// <param name="device"></param>
        public ReadMouseMode(Devices.DpiDevice device)
        {
            // In .Net, UI controls must be accessed on their owning control, so, in the mode thread, we have to use
            // a control from the UI to access safe threading. Instead of using, say, the main window control instance, which
            // could be encasulated into a dll, we just create a new button :) This is done in the constructor so we don't have
            // to worry about pop-up profile editor windows at application startup. We grab one of these instances on Start().
            m_threadSafeControl = new Button();

            // Set the member device to it.
            m_dpiDevice = device;

            // Create a method to access the Thread safe method.
            SetMouseMode_Call = new SetMouseModeDelegate(ThreadSafe_SetMouseMode);
        }

        /// <summary>
        /// This event announces when the mode has changed.
        /// </summary>
        public event EventHandler<MouseModeEventArgs> MouseModeChanged;

        /// <summary>
        /// Start listening to mode changes on the dpi mouse.
        /// </summary>
        public void Start()
        {

            // We check to see if our thread is busy. We only process the thread when it's done.
            bool processThread = false;
            // A thread that has stopped or been told to stop is replaced; a running one is left
            // alone.
            if (m_modeThread == null)
                processThread = true;
            else
                if (!m_modeThreadRun || (m_modeThread.ThreadState & System.Threading.ThreadState.Stopped) != 0)
                    processThread = true;


            // Now we process the thread. We have to make our thread a ThreadStart and then create the thread with this.
            // We also set it to a background thread so that it doesn't kick around like a ground trooper and annoy the user
            // when we close our application.
            if (processThread)
            {
                ThreadStart threadstart = new ThreadStart(ModeReadThread);
                m_modeThread = new Thread(threadstart);
                m_modeThread.IsBackground = true;
                // This is set before the thread starts, so the loop does not see a stale false and
                // exit at once.
                m_modeThreadRun = true;

                

                m_modeThread.Start();
            }

        }

        /// <summary>
        /// Stop listening for mode changes. We let the thread end on it's own by breaking out of the loop.
        /// </summary>
        public void Stop()
        {
            // The thread notices this only after its current sleep and device read, up to about
            // half a second later.
            m_modeThreadRun = false;
        }

        /// <summary>
        /// The delegate used to call the thread safe mode setter.
        /// </summary>
        /// <param name="mode"></param>
        private delegate void SetMouseModeDelegate(int mode);

        /// <summary>
        /// This is the main thread function for reading the mouse mode. We keep checking the device for a mode change
        /// while the app runs. Upon a mode change, we throw out an event.
        /// </summary>
        private void ModeReadThread()
        {


            // We start un-initialized with -1 to make sure we get a cbanged event going on startup.
            int curMode = -1;
            int actualMode = -1;

            // if we don't have a device, then end this thread early
            if (m_dpiDevice == null) m_modeThreadRun = false;

            // With no device the flag was cleared above, so the loop never runs and the thread
            // ends.
            while (m_modeThreadRun && m_modeThread == Thread.CurrentThread)
            {

                // Sleep, Check, Compare, Throw Event
                Thread.Sleep(500);

                // The device is polled every 500 ms. A slow read delays the next poll and the Stop
                // check.
                actualMode = m_dpiDevice.GetCurrentDpiMode();
                // The event is raised only on a change. The first read differs from -1 unless the
                // device itself returns -1.
                if (curMode != actualMode)
                {
                    curMode = actualMode;
                    // Dispatcher.Invoke blocks this thread until the handlers have run on the UI
                    // thread.
                    ThreadSafe_SetMouseMode(actualMode);
                }

                
            }

        }
        /// <summary>
        /// This is the thread safe, inner delegate method which can access our Thread controls accross threads
        /// </summary>
        /// <param name="mode"></param>
        private void ThreadSafe_SetMouseMode(int mode)
        {

            // Threadsafe code to kick over the thread boundaries to set up the mode change. We check access first
            // to see if we are on the same thread in the threadclass instance. If so, the event is raised directly.
            // If not, we set up the dispatcher and re-call the function here, coordinating the right usage of the
            // updated instance control on the apps thread.
            if (!m_threadSafeControl.Dispatcher.CheckAccess())
                m_threadSafeControl.Dispatcher.Invoke(SetMouseMode_Call, mode);
            else
                if (MouseModeChanged != null)
                    MouseModeChanged(this, new MouseModeEventArgs(mode));
        }

        /// <summary>
        /// The button's Dispatcher belongs to the thread that constructed this object, so construct
        /// it on the UI thread.
        /// </summary>
        private Button m_threadSafeControl;         // used to find the thread context
        private Devices.DpiDevice m_dpiDevice;        // used to gain DPI information and associated events

        private Thread m_modeThread;                // reading thread
        private bool m_modeThreadRun;               // runs the thread
        SetMouseModeDelegate SetMouseMode_Call;     // a call to the safe thead method


    }

    /// <summary>
    /// Contains the MouseMode that we've read from the device
    /// </summary>
    class MouseModeEventArgs : EventArgs
    {
        public MouseModeEventArgs(int Mode)
        {
            m_mode = Mode;
        }

        public int Mode
        {
            get { return m_mode; }
        }

        private int m_mode;
    }
}
