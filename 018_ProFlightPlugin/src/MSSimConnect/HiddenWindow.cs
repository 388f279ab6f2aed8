/*
 * Hosts a hidden Windows Forms window on a background thread of its own, so native window messages
 * can be received outside the caller's thread. The first call to WatchMessage or WindowHandle
 * starts that thread under a static lock and blocks until the window handle exists. Because the
 * window, thread and handle are static, every HiddenWindow instance shares one window and one
 * message loop. The window's WndProc hands messages with id 1129 to the SimConnectFlightPlugin
 * singleton before default handling.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace ProFlightPlugin.MSSimConnect
{
    public class MessageReceivedEventArgs: EventArgs {

        private readonly Message _message;

        public MessageReceivedEventArgs( Message message ) {
            _message = message;
        }

        public Message Message {
            get {
                return _message;
            }
        }
    }
    public class HiddenWindow
    {
        private static object _lock = new Object ();
        static MessageWindow _window;
        static IntPtr _windowHandle;

        static SynchronizationContext _context;
        static ManualResetEvent m_ManualResetEvent;
        static Thread t;
        public void WatchMessage( Int32 message ) {
            EnsureInitialized ();

            _window.RegisterEventForMessage( message );
        }

        public IntPtr WindowHandle {
            get {
                EnsureInitialized ();

                return _windowHandle;
            }
        }

        /// <summary>
        /// Runs on the new thread, so the form and its message pump belong to that thread;
        /// Application.Run blocks for the life of the loop, which is why the event is set before
        /// it.
        /// </summary>
        private void StartLoop ()
        {
            _window = new MessageWindow ();
            _windowHandle = _window.Handle;
            m_ManualResetEvent.Set ();
            Application.Run ();
        }

        /// <summary>
        /// The lock makes concurrent first callers wait, so only one thread is ever started, and
        /// waiting on the event ensures _windowHandle is assigned before any caller reads it.
        /// </summary>
        private void EnsureInitialized ()
        {
            lock (_lock)
            {
                if (_window == null)
                {
                    _context = AsyncOperationManager.SynchronizationContext;
                    using (m_ManualResetEvent = new ManualResetEvent (false))
                    {
                        t = new Thread (StartLoop);
                        t.Name = "SimConnect Notification Loop";
                        t.IsBackground = true;
                        t.Start();
                        m_ManualResetEvent.WaitOne ();
                    }
                }
            }
        }

        private class MessageWindow : Form
        {
            private readonly ReaderWriterLock _lock = new ReaderWriterLock();
            private readonly Dictionary<Int32, Boolean> _messageSet = new Dictionary<Int32, Boolean>();

            /// <summary>
            /// The writer lock keeps this update apart from reads made by WndProc on the message
            /// thread; registering the same id again just overwrites its entry.
            /// </summary>
            public void RegisterEventForMessage( Int32 messageID ) {
                _lock.AcquireWriterLock( -1 );

                _messageSet[messageID] = true;

                _lock.ReleaseWriterLock();
            }

            protected override void WndProc(ref Message m)
            {
                _lock.AcquireReaderLock( -1 );

                Boolean processMessage = _messageSet.ContainsKey(m.Msg);
                // Messages with this id go to the plugin singleton first and then still get
                // default processing.
                if (1129 == m.Msg)
                {
                    SimConnectFlightPlugin.Instance().WndProc(m);
                }

                base.WndProc(ref m);

                _lock.ReleaseReaderLock();
                GC.Collect();
            }
        }
    }
}
