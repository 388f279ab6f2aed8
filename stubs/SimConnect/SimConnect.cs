// Stand-in for the managed SimConnect API (Microsoft.FlightSimulator.SimConnect), with the members
// ProFlightPlugin calls. A session opens while a simulator process runs, answers each data request
// with the variables of the file that SimVariables reads, posts the window message it was given to
// the client's window for every reply (as SimConnect does) and sends a quit once the simulator
// process has gone.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.FlightSimulator.SimConnect
{
    public enum SIMCONNECT_DATATYPE { INVALID, INT32, INT64, FLOAT32, FLOAT64 }

    public enum SIMCONNECT_SIMOBJECT_TYPE { USER, ALL, AIRCRAFT, HELICOPTER, BOAT, GROUND }

    public class SIMCONNECT_RECV
    {
        public uint dwSize;
        public uint dwVersion;
        public uint dwID;
    }

    public class SIMCONNECT_RECV_OPEN : SIMCONNECT_RECV
    {
    }

    public class SIMCONNECT_RECV_EXCEPTION : SIMCONNECT_RECV
    {
        public uint dwException;
    }

    public class SIMCONNECT_RECV_EVENT : SIMCONNECT_RECV
    {
        public uint uGroupID;
        public uint uEventID;
        public uint dwData;
    }

    public class SIMCONNECT_RECV_SIMOBJECT_DATA : SIMCONNECT_RECV
    {
        public uint dwRequestID;
        public uint dwObjectID;
        public uint dwDefineID;
        public object[] dwData;
    }

    public class SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE : SIMCONNECT_RECV_SIMOBJECT_DATA
    {
    }

    public class SimConnect : IDisposable
    {
        public const uint SIMCONNECT_UNUSED = 0xFFFFFFFF;

        public delegate void RecvOpenEventHandler(SimConnect sender, SIMCONNECT_RECV_OPEN data);
        public delegate void RecvQuitEventHandler(SimConnect sender, SIMCONNECT_RECV data);
        public delegate void RecvExceptionEventHandler(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data);
        public delegate void RecvEventEventHandler(SimConnect sender, SIMCONNECT_RECV_EVENT data);
        public delegate void RecvSimobjectDataBytypeEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data);

        public event RecvOpenEventHandler OnRecvOpen;
        public event RecvQuitEventHandler OnRecvQuit;
        public event RecvExceptionEventHandler OnRecvException;
        public event RecvEventEventHandler OnRecvEvent;
        public event RecvSimobjectDataBytypeEventHandler OnRecvSimobjectDataBytype;

        private readonly IntPtr m_hWnd;
        private readonly uint m_UserEvent;
        private readonly Queue<Action> m_Messages = new Queue<Action>();
        private readonly Dictionary<uint, List<KeyValuePair<string, SIMCONNECT_DATATYPE>>> m_Definitions = new Dictionary<uint, List<KeyValuePair<string, SIMCONNECT_DATATYPE>>>();
        private readonly Dictionary<uint, Type> m_Structs = new Dictionary<uint, Type>();
        private System.Threading.Timer m_Watch;

        /// <summary>
        /// Throws COMException when no simulator runs, as SimConnect does when it finds none.
        /// </summary>
        public SimConnect(string szName, IntPtr hWnd, uint UserEventWin32, WaitHandle hEventHandle, uint ConfigIndex)
        {
            if (!SimVariables.SimulatorRunning())
                throw new COMException("No simulator is running", unchecked((int)0x80004005));
            m_hWnd = hWnd;
            m_UserEvent = UserEventWin32;
            Queue(delegate { if (OnRecvOpen != null) OnRecvOpen(this, new SIMCONNECT_RECV_OPEN()); });
            m_Watch = new System.Threading.Timer(WatchSimulator, null, 500, 500);
        }

        private void WatchSimulator(object state)
        {
            if (SimVariables.SimulatorRunning())
                return;
            m_Watch.Dispose();
            Queue(delegate { if (OnRecvQuit != null) OnRecvQuit(this, new SIMCONNECT_RECV()); });
        }

        private void Queue(Action message)
        {
            lock (m_Messages)
                m_Messages.Enqueue(message);
            // Mono's WinForms has no user32; its own message queue takes the post.
            Type xplat = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type msg = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
            MethodInfo post = xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
            post.Invoke(null, new object[] { m_hWnd, Enum.ToObject(msg, m_UserEvent), IntPtr.Zero, IntPtr.Zero });
        }

        /// <summary>
        /// Dispatches the waiting messages to the handlers, on the caller's thread.
        /// </summary>
        public void ReceiveMessage()
        {
            while (true)
            {
                Action message;
                lock (m_Messages)
                {
                    if (m_Messages.Count == 0)
                        return;
                    message = m_Messages.Dequeue();
                }
                message();
            }
        }

        public void Dispose()
        {
            if (m_Watch != null)
                m_Watch.Dispose();
        }

        public void AddToDataDefinition(Enum DefineID, string DatumName, string UnitsName, SIMCONNECT_DATATYPE DatumType, float fEpsilon, uint DatumID)
        {
            // UnitsName and fEpsilon are ignored, and values arrive as the file holds them.
            // SimConnect converts them to the named units and sends changes only beyond the
            // epsilon.
            uint id = Convert.ToUInt32(DefineID);
            if (!m_Definitions.ContainsKey(id))
                m_Definitions[id] = new List<KeyValuePair<string, SIMCONNECT_DATATYPE>>();
            m_Definitions[id].Add(new KeyValuePair<string, SIMCONNECT_DATATYPE>(DatumName, DatumType));
        }

        public void RegisterDataDefineStruct<T>(Enum dwID)
        {
            m_Structs[Convert.ToUInt32(dwID)] = typeof(T);
        }

        /// <summary>
        /// Reads the definition's variables now and queues the reply: the registered struct laid
        /// out from them, or the first value alone (a uint for INT32) when no struct is registered.
        /// </summary>
        public void RequestDataOnSimObjectType(Enum RequestID, Enum DefineID, uint dwRadiusMeters, SIMCONNECT_SIMOBJECT_TYPE type)
        {
            // The radius and object type are ignored, so exactly one reply is queued. SimConnect
            // sends one per matching object within the radius.
            uint id = Convert.ToUInt32(DefineID);
            List<KeyValuePair<string, SIMCONNECT_DATATYPE>> data;
            if (!m_Definitions.TryGetValue(id, out data))
                return;
            List<byte> bytes = new List<byte>();
            foreach (KeyValuePair<string, SIMCONNECT_DATATYPE> datum in data)
            {
                double value = SimVariables.Get(datum.Key);
                bytes.AddRange(datum.Value == SIMCONNECT_DATATYPE.FLOAT64 ? BitConverter.GetBytes(value) : BitConverter.GetBytes((int)value));
            }
            object result;
            Type layout;
            if (m_Structs.TryGetValue(id, out layout))
            {
                GCHandle pin = GCHandle.Alloc(bytes.ToArray(), GCHandleType.Pinned);
                result = Marshal.PtrToStructure(pin.AddrOfPinnedObject(), layout);
                pin.Free();
            }
            else if (data[0].Value == SIMCONNECT_DATATYPE.FLOAT64)
                result = BitConverter.ToDouble(bytes.ToArray(), 0);
            else
                result = (uint)BitConverter.ToInt32(bytes.ToArray(), 0);
            SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE reply = new SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE();
            reply.dwRequestID = Convert.ToUInt32(RequestID);
            reply.dwDefineID = id;
            reply.dwData = new object[] { result };
            Queue(delegate { if (OnRecvSimobjectDataBytype != null) OnRecvSimobjectDataBytype(this, reply); });
        }

        /// <summary>
        /// Both methods are empty here, so OnRecvEvent never fires. SimConnect maps the named sim
        /// event and reports it to the client's notification group.
        /// </summary>
        public void MapClientEventToSimEvent(Enum EventID, string EventName)
        {
        }

        public void AddClientEventToNotificationGroup(Enum GroupID, Enum EventID, bool bMaskable)
        {
        }
    }
}
