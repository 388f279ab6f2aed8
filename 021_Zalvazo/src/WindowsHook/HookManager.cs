using System;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows;
using System.Diagnostics;

namespace Zalvazo.WindowsHook
{
    /// <summary>
    /// Prototype for Windows Hook procedure functions.
    /// </summary>
    [CLSCompliant(false)]
    public delegate IntPtr HookProc(int code, UIntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Possible types of hooks
    /// </summary>
    public enum HookType : int
    {
        /// <summary>
        /// The values equal the Win32 WH_ hook ids, so they can be passed to SetWindowsHookEx
        /// unchanged.
        /// </summary>
        JournalRecord = 0,
        JournalPlayback = 1,
        Keyboard = 2,
        GetMessage = 3,
        CallWndProc = 4,
        Cbt = 5,
        SysMsgFilter = 6,
        Mouse = 7,
        Hardware = 8,
        Debug = 9,
        Shell = 10,
        ForegroundIdle = 11,
        CallWndProcRet = 12,
        KeyboardLowLevel = 13,
        MouseLowLevel = 14,
        /// <summary>
        /// Alias under the Win32 name, with the same value 14 as MouseLowLevel.
        /// </summary>
        WH_MOUSE_LL = MouseLowLevel
    }

    /// <summary>
    /// Possible scopes of hooks
    /// </summary>
    public enum HookScope : int
    {
        /// <summary>
        /// The hook will only apply to the local application
        /// </summary>
        Local = 0,

        /// <summary>
        /// The hook will be a system-level hook
        /// </summary>
        Global = 1,

        /// <summary>
        /// The system-level hook under the name the test window uses
        /// </summary>
        GLOBAL_INC_SYSTEM = Global
    }

    /// <summary>
    /// Mouse messages passed as wParam to a low-level mouse hook
    /// </summary>
    public static class HookEvents
    {
        /// <summary>
        /// The values equal the Win32 WM_ message ids, so they compare directly with the hook's
        /// wParam.
        /// </summary>
        public const uint WM_LBUTTONDOWN = 0x0201;
        public const uint WM_LBUTTONUP = 0x0202;
        public const uint WM_RBUTTONDOWN = 0x0204;
        public const uint WM_RBUTTONUP = 0x0205;
        public const uint WM_MBUTTONDOWN = 0x0207;
        public const uint WM_MBUTTONUP = 0x0208;
    }
}
