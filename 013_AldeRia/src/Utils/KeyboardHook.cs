namespace AldeRia.Utils
{
    using System;
    using System.Runtime.InteropServices;
    using Zalvazo.WindowsHook;

    /// <summary>
    /// A global low-level keyboard hook that reports each key press and release as a HID usage on
    /// the keyboard page (7), with Value 1 for a press and 0 for a release. A key held down reports
    /// its first press only.
    /// </summary>
    public sealed class KeyboardHook
    {
        private const uint WM_KEYDOWN = 0x100;
        private const uint WM_SYSKEYDOWN = 0x104;
        private const int LLKHF_EXTENDED = 0x01;

        private Zalvazo.WindowsHook.Hook m_hook = new Zalvazo.WindowsHook.Hook(HookType.KeyboardLowLevel, HookScope.Global);
        private bool m_hooked;
        private bool[] m_down = new bool[256];

        public event EventHandler<KeyboardHookEventArgs> KeyboardHookEvent;

        public KeyboardHook()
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
                m_down = new bool[256];
            }
        }

        private void OnHookInvoked(object sender, HookEventArgs e)
        {
            KbDllHookStruct data = (KbDllHookStruct)Marshal.PtrToStructure(e.lParam, typeof(KbDllHookStruct));
            int scancode = data.ScanCode & 0xFF;
            if ((data.States & LLKHF_EXTENDED) != 0)
            {
                scancode |= 0xE000;
            }
            uint usage = Keyboard.ScanCodeToUsage(scancode);
            uint message = e.wParam.ToUInt32();
            bool down = message == WM_KEYDOWN || message == WM_SYSKEYDOWN;
            if (usage == 0 || usage > 255 || (down && m_down[usage]))
            {
                return;
            }
            m_down[usage] = down;
            if (KeyboardHookEvent != null)
            {
                KeyboardHookEvent(this, new KeyboardHookEventArgs(usage, 7, down ? 1u : 0u));
            }
        }

        public class KeyboardHookEventArgs : EventArgs
        {
            private uint m_usage;
            private uint m_page;
            private uint m_value;

            public KeyboardHookEventArgs(uint usage, uint page, uint value)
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
