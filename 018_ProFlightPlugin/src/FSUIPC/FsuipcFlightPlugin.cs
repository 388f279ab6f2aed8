/*
 * Reads values from the simulator through the FSUIPC interface and turns failure codes into state
 * changes of the plugin. Each read is a fixed sequence: FSUIPC_Read queues an offset and size and
 * returns a token, FSUIPC_Process carries out the exchange, and FSUIPC_Get then copies the data
 * for that token. The fields token and dwResult are shared by the whole sequence, and dwResult
 * carries an error code after Read or Process but the value after Get. Any failure is passed to
 * HandleError, which records the code and moves the plugin to the connecting or the recovery
 * state.
 */
using System;

using ProFlightPlugin.FlightEvents;

namespace ProFlightPlugin.FSUIPC
{
    public class FsuipcFlightPlugin : FlightPlugin
    {
        protected static FlightSimAbstractState m_State;
        protected static Fsuipc m_Fsuipc          = new Fsuipc();
        /// <summary>
        /// Created on the first call to Instance() and returned by every later call.
        /// </summary>
        private static FsuipcFlightPlugin m_Instance         = null;
        private int dwResult                 = -1;
        private int dwFSReq;
        /// <summary>
        /// Set by FSUIPC_Read in ReadAndProcess and then used by the next FSUIPC_Get, so one read
        /// must finish before another starts.
        /// </summary>
        private int token                 = -1;
        private bool error;

        /// <summary>
        /// Private so that Instance() is the only way to create it; the base constructor runs first
        /// and puts the plugin in the connecting state.
        /// </summary>
        private FsuipcFlightPlugin()
        {
            m_LastError  = 0;
        }

        public static FsuipcFlightPlugin Instance()
        {
            if (m_Instance == null)
            {
                m_Instance = new FsuipcFlightPlugin();
            }

            return m_Instance;
        }

        /// <summary>
        /// Returns false only for the OK and OPEN codes and true for every other code, including
        /// ones not listed. Link-level failures send the plugin back to the connecting state, while
        /// setup, version and size failures go to the recovery state. Unlisted codes are only
        /// recorded in m_LastError.
        /// </summary>
        public bool HandleError(int code)
        {
            m_LastError = code;

            switch (code)
            {
                case Fsuipc.FSUIPC_ERR_OK:
                case Fsuipc.FSUIPC_ERR_OPEN:
                    return false;

                case Fsuipc.FSUIPC_ERR_NOFS:
                case Fsuipc.FSUIPC_ERR_NOTOPEN:
                case Fsuipc.FSUIPC_ERR_NODATA:
                case Fsuipc.FSUIPC_ERR_TIMEOUT:
                case Fsuipc.FSUIPC_ERR_SENDMSG:
                case Fsuipc.FSUIPC_ERR_DATA:
                    ChangeState(FlightSimConnectingState.Instance());
                    break;


                case Fsuipc.FSUIPC_ERR_REGMSG:
                case Fsuipc.FSUIPC_ERR_ATOM:
                case Fsuipc.FSUIPC_ERR_MAP:
                case Fsuipc.FSUIPC_ERR_VIEW:
                case Fsuipc.FSUIPC_ERR_VERSION:
                case Fsuipc.FSUIPC_ERR_WRONGFS:
                case Fsuipc.FSUIPC_ERR_RUNNING:
                case Fsuipc.FSUIPC_ERR_SIZE:
                case Fsuipc.FSUIPC_ERR_BUFOVERFLOW:
                    ChangeState(FlightSimRecoveryState.Instance());
                    break;

            }

            return true;
        }

        /// <summary>
        /// Returns the outcome of ReadAndProcess, but the Get and the sign extension run in either
        /// case.
        /// </summary>
        public bool GetValue(int value, int size, out int result)
        {
            bool retVal = ReadAndProcess(value, size);

            m_Fsuipc.FSUIPC_Get(ref token, ref dwResult);

            result = dwResult;


            // Sign-extends a value of 1 to 4 bytes. For example, size 2 and raw 0x0000FFFF give a
            // shift of 16, so the value becomes 0xFFFF0000 and the arithmetic right shift makes it
            // -1. Size 4 gives a shift of 0 and leaves the value unchanged.
            int leftshift = (4 - size) * 8;
            result = result << leftshift;
            result = result >> leftshift;
            
            return retVal;
            
        }

        public override void GetEvents()
        {
            FsuipcEventProcessor.Instance().GetEvents();
        }

        /// <summary>
        /// Returns false at the first failing step and reports dwResult, which then holds the
        /// FSUIPC error code. Process is skipped if Read fails.
        /// </summary>
        private bool ReadAndProcess(int value, int size)
        {
            error = !m_Fsuipc.FSUIPC_Read ( value, size,  ref token, ref dwResult);
		    if (error) {
                HandleError(dwResult);
                return false;
            }

            error = !m_Fsuipc.FSUIPC_Process ( ref dwResult);
		    if (error) {
                HandleError(dwResult);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Always copies 8 bytes for the token, whatever size was requested, and reads them as a
        /// double in machine byte order. A failed Get gives 0.0 and false. Otherwise the result of
        /// ReadAndProcess is returned.
        /// </summary>
        public bool GetValue(int value, int size, out double result)
        {
            bool retVal;
            byte[] buffer = new byte[8];

            retVal = ReadAndProcess(value, size);
            error =  !m_Fsuipc.FSUIPC_Get ( ref token, 8, ref buffer);
            if (error)
            {
                result = 0.0;
                return false;
            }

            result = BitConverter.ToDouble(buffer, 0);

            return retVal;
        }

        /// <summary>
        /// A convenience wrapper that drops the success flag, so callers cannot tell a failed read
        /// from a real value.
        /// </summary>
        public int GetValue(int value, int size)
        {
            int result;
            GetValue(value, size, out result);
            return result;
        }

        public double GetDouble(int value, int size)
        {
            double result;
            GetValue(value, size, out result);
            return result;
        }

        /// <summary>
        /// Writes the code and its constant name to the log. Codes with no matching constant are
        /// logged as the bare number.
        /// </summary>
        public override void TranslateResultCode(int code)
        {
            string msg = "";
            switch (code)
            {

                case Fsuipc.FSUIPC_ERR_OK:
                    msg = code + " = FSUIPC_ERR_OK"; /*0*/
                    break;

                case Fsuipc.FSUIPC_ERR_OPEN:
                    msg = code + " = FSUIPC_ERR_OPEN"; /*1*/
                    break;

                case Fsuipc.FSUIPC_ERR_NOFS:
                    msg = code + " = FSUIPC_ERR_NOFS"; /*2*/
                    break;

                case Fsuipc.FSUIPC_ERR_REGMSG:
                    msg = code + " = FSUIPC_ERR_REGMSG"; /*3*/
                    break;

                case Fsuipc.FSUIPC_ERR_ATOM:
                    msg = code + " = FSUIPC_ERR_ATOM"; /*4*/
                    break;

                case Fsuipc.FSUIPC_ERR_MAP:
                    msg = code + " = FSUIPC_ERR_MAP"; /*5*/
                    break;

                case Fsuipc.FSUIPC_ERR_VIEW:
                    msg = code + " = FSUIPC_ERR_VIEW"; /*6*/
                    break;

                case Fsuipc.FSUIPC_ERR_VERSION:
                    msg = code + " = FSUIPC_ERR_VERSION"; /*7*/
                    break;

                case Fsuipc.FSUIPC_ERR_WRONGFS:
                    msg = code + " = FSUIPC_ERR_WRONGFS"; /*8*/
                    break;

                case Fsuipc.FSUIPC_ERR_NOTOPEN:
                    msg = code + " = FSUIPC_ERR_NOTOPEN"; /*9*/
                    break;

                case Fsuipc.FSUIPC_ERR_NODATA:
                    msg = code + " = FSUIPC_ERR_NODATA"; /*10*/
                    break;

                case Fsuipc.FSUIPC_ERR_TIMEOUT:
                    msg = code + " = FSUIPC_ERR_TIMEOUT"; /*11*/
                    break;

                case Fsuipc.FSUIPC_ERR_SENDMSG:
                    msg = code + " = FSUIPC_ERR_SENDMSG"; /*12*/
                    break;

                case Fsuipc.FSUIPC_ERR_DATA:
                    msg = code + " = FSUIPC_ERR_DATA"; /*13*/
                    break;

                case Fsuipc.FSUIPC_ERR_RUNNING:
                    msg = code + " = FSUIPC_ERR_RUNNING"; /*14*/
                    break;

                case Fsuipc.FSUIPC_ERR_SIZE:
                    msg = code + " = FSUIPC_ERR_SIZE"; /*15*/
                    break;

                case Fsuipc.FSUIPC_ERR_BUFOVERFLOW:
                    msg = code + " = FSUIPC_ERR_BUFOVERFLOW"; /*16*/
                    break;

                default:
                    msg = code.ToString();
                    break;
            }
            EventLogger.Instance().Write(msg);
        }

        /// <summary>
        /// Only a successful open moves the plugin to the connected state. On failure the state is
        /// left as it was.
        /// </summary>
        public override bool Connect()
        {
            m_Fsuipc.FSUIPC_Initialization();
            bool result = m_Fsuipc.FSUIPC_Open(dwFSReq, ref dwResult);

            EventLogger.Instance().Write("Open() Result = " + result);
            if (result)
                ChangeState(FlightSimConnectedState.Instance());

            return result;
        }
    }
}
