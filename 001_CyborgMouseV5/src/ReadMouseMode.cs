using System;
using Zalvazo.Devices;
using System.Threading;

namespace CyborgMouse_V5
{
    /// <summary>
    /// Polls the device's DPI mode every 100 ms on a background thread and raises MouseModeChanged
    /// on the thread that created this object.
    /// </summary>
    class ReadMouseMode
    {
        public event EventHandler<MouseModeEventArgs> MouseModeChanged;
        
        System.Windows.Controls.Button m_threadSafeControl;

        //holds our call back function pointers
        SetMouseModeDelegate SetMouseMode_Call = null;

        DpiDevice  m_dpiDevice;
        Thread     m_modeThread;
        bool       m_modeThreadRun;

        public ReadMouseMode(DpiDevice device)
        {
            // The button is used only for its Dispatcher, which belongs to the constructing
            // thread. Construct this object on the UI thread so handlers run there.
            m_threadSafeControl = new System.Windows.Controls.Button();
            m_dpiDevice = device;
            SetMouseMode_Call = new SetMouseModeDelegate(ThreadSafe_SetMouseMode);
        }//ReadMouseMode

        public void Start()
        {
            Boolean start = false;
            // A new thread starts only when none exists or the previous one has stopped or been
            // told to stop. Calling Start while polling is running does nothing.
            if(m_modeThread == null)
                start = true;
            else if(!m_modeThreadRun || (m_modeThread.ThreadState & ThreadState.Stopped) != 0)
                start = true;
            if(start)
            {
                ThreadStart ths = new ThreadStart(ModeReadThread);
                m_modeThread = new Thread(ths);
                // A background thread does not keep the process alive on exit.
                m_modeThread.IsBackground = true;
                m_modeThreadRun = true;
                m_modeThread.Start();
            }//Start
        }//Start

        public void Stop()
        {
            // This only clears the flag. The thread ends after its current sleep and poll, up to
            // about 100 ms later.
            m_modeThreadRun = false;
        }//Stop

        private void ModeReadThread()
        {
            Int32 result = -1;

            // With no device the loop never runs and the thread ends at once.
            if (m_dpiDevice == null)
            {
                m_modeThreadRun = false;
            }

            while(m_modeThreadRun == true && m_modeThread == Thread.CurrentThread)
            {
                Thread.Sleep(100);
                
                result = m_dpiDevice.GetCurrentDpiMode();
                // The event is raised on every poll, whether or not the mode differs from the last
                // one.
                ThreadSafe_SetMouseMode(result);

            }
            
        }//ModeReadThread

        /// <summary>
        /// Delegate function is used to address the rescale since this function is called from a different thread (DPI reading)
        /// </summary>
        /// <param name="mode">mouse dpi mode.</param>
        private void ThreadSafe_SetMouseMode(Int32 mode)
        {
            if (!m_threadSafeControl.Dispatcher.CheckAccess())
                m_threadSafeControl.Dispatcher.Invoke(SetMouseMode_Call, mode);
            else
            {
                EventHandler<MouseModeEventArgs> mme = MouseModeChanged;
                if (mme != null)
                {
                    mme(this, new MouseModeEventArgs(mode) );
                }
            }
        }//ThreadSafe_SetMouseMode

        #region Thread Methods
        private delegate void SetMouseModeDelegate(Int32 mode);
        #endregion

    }//ReadMouseMode

}//CyborgMouse_V5
