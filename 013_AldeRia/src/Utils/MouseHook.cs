namespace AldeRia.Utils
{
    using System;
    using System.Runtime.InteropServices;
    using Zalvazo.WindowsHook;

    /// <summary>
    /// A global low-level mouse hook that reports HID values: buttons on the button page (9) with
    /// the button number as usage and Value 1 or 0; the wheel on page 1, usage 0x38, Value 1 up or
    /// 255 down; a move on page 1, usage 0x30, with the signed X and Y steps packed into the low
    /// two bytes of Value.
    /// </summary>
    public sealed class MouseHook
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct MsLlHookStruct
        {
            public int X;
            public int Y;
            public uint MouseData;
            public uint Flags;
            public uint Time;
            public IntPtr ExtraInfo;
        }

        private Zalvazo.WindowsHook.Hook m_hook = new Zalvazo.WindowsHook.Hook(HookType.MouseLowLevel, HookScope.Global);
        private bool m_hooked;
        private bool m_moved;
        private int m_lastx;
        private int m_lasty;

        public event EventHandler<MouseHookEventArgs> MouseHookEvent;

        public MouseHook()
        {
            m_hook.HookInvoked += new EventHandler<HookEventArgs>(OnHookInvoked);
        }

        public void Hook()
        {
            if (!m_hooked)
            {
                m_hook.Install();
                m_hooked = true;
            }
        }

        public void Unhook()
        {
            if (m_hooked)
            {
                m_hook.Uninstall();
                m_hooked = false;
                m_moved = false;
            }
        }

        private void OnHookInvoked(object sender, HookEventArgs e)
        {
            MsLlHookStruct data = (MsLlHookStruct)Marshal.PtrToStructure(e.lParam, typeof(MsLlHookStruct));
            switch (e.wParam.ToUInt32())
            {
                case 0x200: // WM_MOUSEMOVE: the step from the last position, the first move sets it
                    int dx = Math.Max(-127, Math.Min(127, data.X - m_lastx));
                    int dy = Math.Max(-127, Math.Min(127, data.Y - m_lasty));
                    bool report = m_moved && (dx != 0 || dy != 0);
                    m_moved = true;
                    m_lastx = data.X;
                    m_lasty = data.Y;
                    if (report)
                    {
                        Raise(0x30, 1, (uint)(dx & 0xFF) | ((uint)(dy & 0xFF) << 8));
                    }
                    break;
                case 0x201: Raise(1, 9, 1); break; // left
                case 0x202: Raise(1, 9, 0); break;
                case 0x204: Raise(2, 9, 1); break; // right
                case 0x205: Raise(2, 9, 0); break;
                case 0x207: Raise(3, 9, 1); break; // middle
                case 0x208: Raise(3, 9, 0); break;
                case 0x20B: Raise(3 + (data.MouseData >> 16), 9, 1); break; // X buttons 4 and 5
                case 0x20C: Raise(3 + (data.MouseData >> 16), 9, 0); break;
                case 0x20A: // WM_MOUSEWHEEL: the signed delta is in the high word
                    Raise(0x38, 1, (short)(data.MouseData >> 16) > 0 ? 1u : 255u);
                    break;
            }
        }

        private void Raise(uint usage, uint page, uint value)
        {
            if (MouseHookEvent != null)
            {
                MouseHookEvent(this, new MouseHookEventArgs(usage, page, value));
            }
        }

        public class MouseHookEventArgs : EventArgs
        {
            private uint m_usage;
            private uint m_page;
            private uint m_value;

            public MouseHookEventArgs(uint usage, uint page, uint value)
            {
                m_usage = usage;
                m_page = page;
                m_value = value;
            }

            public uint Usage { get { return m_usage; } }
            public uint Page { get { return m_page; } }
            public uint Value { get { return m_value; } }
        }
    }
}
