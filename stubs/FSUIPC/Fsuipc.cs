// Stand-in for the FSUIPC client class (Fsuipc) with the members ProFlightPlugin calls. It opens
// while a simulator process runs and serves each offset from the variables file that SimVariables
// reads, where offsets are named in hex ("0x0D0C = 4"): a read of 8 bytes gives the value as a
// double, shorter reads give it as a little-endian integer of that size.
using System;
using System.Collections.Generic;

public class Fsuipc
{
    public const int FSUIPC_ERR_OK = 0;
    public const int FSUIPC_ERR_OPEN = 1;
    public const int FSUIPC_ERR_NOFS = 2;
    public const int FSUIPC_ERR_REGMSG = 3;
    public const int FSUIPC_ERR_ATOM = 4;
    public const int FSUIPC_ERR_MAP = 5;
    public const int FSUIPC_ERR_VIEW = 6;
    public const int FSUIPC_ERR_VERSION = 7;
    public const int FSUIPC_ERR_WRONGFS = 8;
    public const int FSUIPC_ERR_NOTOPEN = 9;
    public const int FSUIPC_ERR_NODATA = 10;
    public const int FSUIPC_ERR_TIMEOUT = 11;
    public const int FSUIPC_ERR_SENDMSG = 12;
    public const int FSUIPC_ERR_DATA = 13;
    public const int FSUIPC_ERR_RUNNING = 14;
    public const int FSUIPC_ERR_SIZE = 15;
    public const int FSUIPC_ERR_BUFOVERFLOW = 16;

    private bool m_Open;
    // Reads queued since the last process, and the data that process returned, indexed by token.
    private readonly List<int[]> m_Reads = new List<int[]>();
    private readonly List<byte[]> m_Data = new List<byte[]>();

    public void FSUIPC_Initialization()
    {
        m_Open = false;
        m_Reads.Clear();
        m_Data.Clear();
    }

    public bool FSUIPC_Open(int dwFSReq, ref int dwResult)
    {
        if (m_Open)
            dwResult = FSUIPC_ERR_OPEN;
        else if (!SimVariables.SimulatorRunning())
            dwResult = FSUIPC_ERR_NOFS;
        else
        {
            m_Open = true;
            dwResult = FSUIPC_ERR_OK;
            return true;
        }
        return false;
    }

    public bool FSUIPC_Read(int dwOffset, int dwSize, ref int token, ref int dwResult)
    {
        if (!m_Open)
        {
            dwResult = FSUIPC_ERR_NOTOPEN;
            return false;
        }
        token = m_Reads.Count;
        m_Reads.Add(new int[] { dwOffset, dwSize });
        dwResult = FSUIPC_ERR_OK;
        return true;
    }

    public bool FSUIPC_Process(ref int dwResult)
    {
        if (!m_Open)
        {
            dwResult = FSUIPC_ERR_NOTOPEN;
            return false;
        }
        if (!SimVariables.SimulatorRunning())
        {
            m_Open = false;
            dwResult = FSUIPC_ERR_SENDMSG;
            return false;
        }
        m_Data.Clear();
        foreach (int[] read in m_Reads)
        {
            double value = SimVariables.Get("0x" + read[0].ToString("X4"));
            byte[] bytes = read[1] == 8 ? BitConverter.GetBytes(value) : BitConverter.GetBytes((long)value);
            Array.Resize(ref bytes, read[1]);
            m_Data.Add(bytes);
        }
        m_Reads.Clear();
        dwResult = FSUIPC_ERR_OK;
        return true;
    }

    public bool FSUIPC_Get(ref int token, ref int dwResult)
    {
        if (token < 0 || token >= m_Data.Count)
            return false;
        byte[] bytes = new byte[4];
        Array.Copy(m_Data[token], bytes, Math.Min(4, m_Data[token].Length));
        dwResult = BitConverter.ToInt32(bytes, 0);
        return true;
    }

    public bool FSUIPC_Get(ref int token, int dwSize, ref byte[] param)
    {
        if (token < 0 || token >= m_Data.Count)
            return false;
        Array.Copy(m_Data[token], param, Math.Min(dwSize, m_Data[token].Length));
        return true;
    }
}
