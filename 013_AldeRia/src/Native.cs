using System;
using System.Runtime.InteropServices;

namespace AldeRia
{
    /// <summary>
    /// The native keyboard and mouse polling layer that DirectInputPoller reads. Each call returns
    /// 0 on success. Keys are indexed by scan code, bit 7 set for extended keys.
    /// </summary>
    internal static class Native
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct TorvavoKeyboardKeys
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] keys;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct TorvavoMouseButtons
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] buttons;
        }

        [DllImport("TorvavoInput")]
        internal static extern int TorvavoInput_Initialize(IntPtr hwnd);

        [DllImport("TorvavoInput")]
        internal static extern int TorvavoInput_GetKeyboardState(out TorvavoKeyboardKeys keys);

        [DllImport("TorvavoInput")]
        internal static extern int TorvavoInput_GetMouseState(out int x, out int y, out int z, out TorvavoMouseButtons buttons);

        [DllImport("TorvavoInput")]
        internal static extern int TorvavoInput_ReacquireKeyboard();

        [DllImport("TorvavoInput")]
        internal static extern int TorvavoInput_Deinitialize();
    }
}
