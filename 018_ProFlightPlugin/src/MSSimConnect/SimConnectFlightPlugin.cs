/*
 * Wraps one SimConnect session behind a single shared plugin object, so the rest of the plugin
 * registers events, data definitions and handlers through it instead of calling the library
 * directly. Connect creates a hidden window and opens the session bound to that window's handle
 * and WM_USER_SIMCONNECT. Incoming data is then pulled by WndProc or ThreadProc calling
 * ReceiveMessage, which fires the handlers added earlier. Every wrapper and receive path takes
 * m_SimLock, and when the session is null it switches the plugin to the recovery state instead of
 * calling it. COM and null-reference failures go to CatchAndPrintException, which calls Recover to
 * drop the session when the simulator is no longer running.
 */
using Microsoft.FlightSimulator.SimConnect;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ProFlightPlugin.FlightEvents;

namespace ProFlightPlugin.MSSimConnect
{
    public class SimConnectFlightPlugin : FlightPlugin
    {
        /// <summary>
        /// Message id handed to SimConnect at construction; the library posts it to the hidden
        /// window when messages are waiting to be received.
        /// </summary>
        internal const int   WM_USER_SIMCONNECT = 0x0469;
        internal const int   WM_QUIT            = 0x0012;
        internal const int   WM_CLOSE           = 0x0010;
        internal const int WM_DESTROY = 0x0002;

        /// <summary>
        /// Created on the first call to Instance and shared by every caller after that.
        /// </summary>
        private static SimConnectFlightPlugin m_Instance;

        /// <summary>
        /// The open session, or null before Connect and after Recover; every wrapper checks it
        /// under m_SimLock and falls into the recovery state when it is null.
        /// </summary>
        private SimConnect m_SimConnect;
        /// <summary>
        /// Window whose handle SimConnect signals; Recover clears it together with the session, so
        /// the next Connect builds a fresh pair.
        /// </summary>
        private HiddenWindow SimConnectWindow;
        private Thread m_scThread;
        private EventWaitHandle m_scEvent;
        /// <summary>
        /// ThreadProc re-checks this flag only after m_scEvent wakes it, so clearing the flag takes
        /// effect on the next signal, not at once.
        /// </summary>
        private bool m_scThreadRun;
        private int m_counter;
        /// <summary>
        /// Serialises the receive paths and the registration wrappers, so ReceiveMessage never runs
        /// while a handler or definition is being added.
        /// </summary>
        private object m_SimLock = new object();
        private int m_stop = RandomNumber(5000, 10000);

        /// <summary>
        /// These signatures match the library's receive handler delegates, so callers can pass them
        /// and the wrappers convert them directly.
        /// </summary>
        public delegate void OpenFunctor(SimConnect sender, SIMCONNECT_RECV_OPEN data);
        public delegate void CloseFunctor(SimConnect sender, SIMCONNECT_RECV data);
        public delegate void ExceptionFunctor(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data);
        public delegate void DataFunctor(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data);

        private SimConnectFlightPlugin()
        {

        }

        /// <summary>
        /// The constructor is private, so this is the only way to obtain the plugin; later calls
        /// return the object created by the first call.
        /// </summary>
        public static SimConnectFlightPlugin Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new SimConnectFlightPlugin();
            }
            return m_Instance;
        }

        /// <summary>
        /// Each call builds a new Random; Next excludes max, so RandomNumber(5000, 10000) yields a
        /// value from 5000 to 9999.
        /// </summary>
        private static int RandomNumber(int min, int max)
        {
            Random random = new Random();
            return random.Next(min, max);
        }

        public override void GetEvents()
        {
            SimConnectEventProcessor.Instance().GetEvents();
        }

        /// <summary>
        /// Tears down in order: switch to the recovery state, let the event processor disconnect,
        /// then dispose the session. The window is nulled only when a session existed, so the next
        /// Connect creates both a new window and a new session. Handlers registered on the old
        /// session are gone and must be added again.
        /// </summary>
        private void Recover()
        {
            ChangeState(FlightSimRecoveryState.Instance());
            SimConnectEventProcessor.Instance().Disconnect();

            if (m_SimConnect != null)
            {
                m_SimConnect.Dispose();
                m_SimConnect = null;
                SimConnectWindow = null;
            }
        }

        /// <summary>
        /// Returns true once a session exists, including when one was already open. It returns
        /// false only when creating the window or the session threw a COM or null-reference
        /// exception, which is logged first; any other exception propagates.
        /// </summary>
        public override bool Connect()
        {
            try
            {
                lock(m_SimLock)
                {
                    // The window is created only when none exists; an existing session is kept
                    // and stays bound to the window it was opened with.
                    if (SimConnectWindow == null)
                    {
                        SimConnectWindow = new HiddenWindow();
                    }

                    if (m_SimConnect == null)
                    {
                        // The handle and WM_USER_SIMCONNECT tell the library where to post its
                        // notification; the trailing null and 0 pass no event handle and the
                        // default configuration index.
                        m_SimConnect = new SimConnect("ProFlightPlugin", SimConnectWindow.WindowHandle, SimConnectFlightPlugin.WM_USER_SIMCONNECT, null, 0);
                    }
                    SimConnectEventProcessor.Instance();
                }
                return true;
            }
            catch (COMException ex)
            {
                // new StackFrame(true) captures just this method's frame with file and line
                // details, and CatchAndPrintException reads that as frame 0.
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
            catch (NullReferenceException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
            return false;
        }

        public override void TranslateResultCode(int code)
        {

        }

        public void Crash()
        {
        }

        /// <summary>
        /// The message itself is not inspected: every call drains pending SimConnect messages.
        /// ReceiveMessage runs the subscribed handlers synchronously on this thread while m_SimLock
        /// is still held.
        /// </summary>
        internal void WndProc(Message m)
        {
            try
            {
                lock (m_SimLock)
                {
                    if (m_SimConnect != null)
                    {
                        m_SimConnect.ReceiveMessage();
                    }
                    else
                    {
                        ChangeState(FlightSimRecoveryState.Instance());
                    }
                    Crash();
                }
            }
            catch (COMException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
            catch (NullReferenceException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
        }

        /// <summary>
        /// Alternative receive loop: each signal of m_scEvent triggers one ReceiveMessage under the
        /// lock. Unlike the other methods it catches every exception, so a failing handler is
        /// logged and the loop keeps running.
        /// </summary>
        private void ThreadProc()
        {
            while (m_scThreadRun)
            {
                m_scEvent.WaitOne();
                lock (m_SimLock)
                {
                    try
                    {
                        if (m_SimConnect != null)
                        {
                            m_SimConnect.ReceiveMessage();
                        }
                        else
                        {
                            ChangeState(FlightSimRecoveryState.Instance());
                        }
                        Crash();
                    }
                    catch (Exception ex)
                    {
                        StackTrace st = new StackTrace(new StackFrame(true));
                        CatchAndPrintException(ex, st);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes to the current session's open, quit and exception notifications. Each call
        /// adds another subscription, so registering twice makes every handler run twice.
        /// </summary>
        internal void RegisterStatusFunctors(OpenFunctor OnConnect, CloseFunctor OnDisconnect,
                                            ExceptionFunctor OnException)
        {
            try
            {
                lock (m_SimLock)
                {
                    if (m_SimConnect != null)
                    {
                        m_SimConnect.OnRecvOpen += new SimConnect.RecvOpenEventHandler(OnConnect);
                        m_SimConnect.OnRecvQuit += new SimConnect.RecvQuitEventHandler(OnDisconnect);
                        m_SimConnect.OnRecvException += new SimConnect.RecvExceptionEventHandler(OnException);
                    }
                    else
                    {
                        ChangeState(FlightSimRecoveryState.Instance());
                    }
                }
            }
            catch (COMException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
            catch (NullReferenceException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
        }

        /// <summary>
        /// Requests one delivery of defineID's data for objects of the given type within the
        /// radius. The reply arrives later, tagged with requestId, at handlers added through
        /// AddDataEventHandle when ReceiveMessage runs.
        /// </summary>
        internal void GetData(Enum requestId, Enum defineID, uint dwRadiusMeters, SIMCONNECT_SIMOBJECT_TYPE type)
        {
            try
            {
                lock (m_SimLock)
                {
                    if (m_SimConnect != null)
                    {
                        m_SimConnect.RequestDataOnSimObjectType(requestId, defineID, dwRadiusMeters, type);
                    }
                    else
                    {
                        ChangeState(FlightSimRecoveryState.Instance());
                    }
                    Crash();
                }
            }
            catch (COMException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
            catch (NullReferenceException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
        }

        /// <summary>
        /// Handlers added here receive the replies to GetData; like the other subscriptions they
        /// belong only to the current session.
        /// </summary>
        internal void AddDataEventHandle(DataFunctor fn)
        {
            try
            {
                lock (m_SimLock)
                {
                    if (m_SimConnect != null)
                    {
                        m_SimConnect.OnRecvSimobjectDataBytype += new SimConnect.RecvSimobjectDataBytypeEventHandler(fn);
                    }
                    else
                    {
                        ChangeState(FlightSimRecoveryState.Instance());
                    }
                    Crash();
                }
            }
            catch (COMException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
            catch (NullReferenceException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
        }

        internal void AddEvent(EventCode e, string ep, NotificationGroups group)
        {
            try
            {
                lock (m_SimLock)
                {
                   // Assign a Programmer-defined ID value to an event so that it can be transmitted to the sim.
                    if (m_SimConnect != null)
                    {
                        // Binds client id e to the simulator event named ep, then places it in
                        // group as non-maskable (the false argument).
                        m_SimConnect.MapClientEventToSimEvent(e, ep);
                        // add the event to a group
                        m_SimConnect.AddClientEventToNotificationGroup(group, e, false);
                    }
                    else
                    {
                        ChangeState(FlightSimRecoveryState.Instance());
                    }
                }
                Crash();
            }
            catch (COMException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
            catch (NullReferenceException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
        }

        /// <summary>
        /// Tells the library to unpack data for dwID into struct T. T's fields must line up, in
        /// order and type, with the datums added to dwID through AddToDataDefinition.
        /// </summary>
        internal void RegisterDataDefineStruct<T>(Enum dwID)
        {
            try
            {
                lock (m_SimLock)
                {
                    if (m_SimConnect != null)
                    {
                        m_SimConnect.RegisterDataDefineStruct<T>(dwID);
                    }
                    else
                    {
                        ChangeState(FlightSimRecoveryState.Instance());
                    }
                }
                Crash();
            }
            catch (COMException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
            catch (NullReferenceException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
        }

        /// <summary>
        /// Appends one variable, with its units and type, to DefineID. fEpsilon is the smallest
        /// change that counts as new data, and DatumID tags the entry.
        /// </summary>
        internal void AddToDataDefinition(Enum DefineID, string DatumName,string UnitsName, SIMCONNECT_DATATYPE DatumType, float fEpsilon, uint DatumID)
        {
            try
            {
                lock(m_SimLock)
                {
                    if (m_SimConnect != null)
                    {
                        m_SimConnect.AddToDataDefinition(DefineID, DatumName, UnitsName, DatumType, fEpsilon, DatumID);
                    }
                    else
                    {
                        ChangeState(FlightSimRecoveryState.Instance());
                    }
                }
                Crash();
            }
            catch (COMException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
            catch (NullReferenceException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
        }

        /// <summary>
        /// Handlers added here receive the client events mapped through AddEvent when
        /// ReceiveMessage runs.
        /// </summary>
        internal void AddEventHandler(EventCheckerHandler fn)
        {
            try
            {
                lock (m_SimLock)
                {
                    if (m_SimConnect != null)
                    {
                        m_SimConnect.OnRecvEvent += new SimConnect.RecvEventEventHandler(fn);
                    }
                    else
                    {
                        ChangeState(FlightSimRecoveryState.Instance());
                    }
                }
                Crash();
            }
            catch (COMException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
            catch (NullReferenceException ex)
            {
                StackTrace st = new StackTrace(new StackFrame(true));
                CatchAndPrintException(ex, st);
            }
        }

        /// <summary>
        /// Logs the exception and details of st's first frame, which is the method that caught it.
        /// If Program.FlightSimRunning reports false, the session is dropped through Recover;
        /// otherwise it stays open.
        /// </summary>
        private void CatchAndPrintException(Exception ex, StackTrace st)
        {
            // Print the messages
            EventLogger.Instance().Write("Exception Occured in SimConnectFlightPlugin " + ex.ToString());
            EventLogger.Instance().Write(" Stack trace for current level: " + st.ToString());
            // File name, line and column come from debug symbols and come back empty or zero when
            // none are loaded.
            EventLogger.Instance().Write(" File: " + st.GetFrame(0).GetFileName());
            EventLogger.Instance().Write(" Method: " + st.GetFrame(0).GetMethod().Name);
            EventLogger.Instance().Write(" Local Variables:- ");

            // This reads the catching method's metadata, so it lists the declared locals by index,
            // not the values they held when the exception occurred.
            IList<LocalVariableInfo> variables = st.GetFrame(0).GetMethod().GetMethodBody().LocalVariables;

            foreach(var var in variables)
            {
                EventLogger.Instance().Write("\t" + var.LocalIndex);
            }

            EventLogger.Instance().Write(" Line Number: " + st.GetFrame(0).GetFileLineNumber());
            EventLogger.Instance().Write(" Column Number: " + st.GetFrame(0).GetFileColumnNumber());

            if (!Program.FlightSimRunning())
            {
                EventLogger.Instance().Write("Disconnecting after exception");
                SimConnectFlightPlugin.Instance().Recover();
            }
        }
    }
}
