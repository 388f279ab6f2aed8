/*
 * Polls keyboard and mouse state through the Native input functions and turns differences between
 * successive snapshots into events. Initialize passes the window handle to the native side before
 * polling, and Dispose deinitializes it. Each OnTimer call reads the keyboard, compares all 256
 * key states with m_lastkeys and raises OnKeyboardKeyChange for each one that differs. It then
 * reads the mouse and raises button and wheel events the same way, against m_lastbtns and m_lastz.
 * SetInitialKeyboardState switches the keyboard side into a waiting mode that holds back key
 * events until no key is held.
 */
using System;

namespace AldeRia
{
    internal sealed class DirectInputPoller : IDisposable
    {
        /// <summary>
        /// Last reported state of each of the 256 keyboard entries; the index becomes the event's
        /// Key byte.
        /// </summary>
        private bool[] m_lastkeys = new bool[256];
        /// <summary>
        /// Last raw value of each of the eight mouse buttons. Any change in the raw byte raises an
        /// event, while Pressed only reports whether the new value is nonzero.
        /// </summary>
        private byte[] m_lastbtns = new byte[8];
        /// <summary>
        /// Last wheel position seen; wheel events carry this absolute value, not a difference.
        /// </summary>
        private int m_lastz;
        /// <summary>
        /// While true, key changes are not reported.
        /// </summary>
        private bool m_waitfornokeys;
        /// <summary>
        /// Counts polls spent in waiting mode, not errors; once it passes 1000 the wait is forced
        /// to end.
        /// </summary>
        private int m_keyerrorcount;

        public event EventHandler<KeyboardKeyChangeEventArgs> OnKeyboardKeyChange;
        public event EventHandler<MouseButtonChangeEventArgs> OnMouseButtonChange;
        public event EventHandler<MouseWheelChangeEventArgs> OnMouseWheelChange;

        public DirectInputPoller()
        {
        }

        public void Initialize(IntPtr hwnd)
        {
            Native.TorvavoInput_Initialize(hwnd);
        }

        public void ResetMouseScrollWheel()
        {
            // Reads the current wheel position into m_lastz so the next OnTimer does not report
            // wheel movement made before this call; position and buttons are discarded.
            int x;
            int y;
            Native.TorvavoMouseButtons buttons = new Native.TorvavoMouseButtons();
            Native.TorvavoInput_GetMouseState(out x, out y, out m_lastz, out buttons);
        }

        public void SetInitialKeyboardState()
        {
            // Starts waiting mode, which ends at the first poll where keys 1 to 255 all read zero,
            // or after more than 1000 polls in waiting mode.
            m_waitfornokeys = true;
            m_keyerrorcount = 0;
        }

        public void OnTimer()
        {
            Native.TorvavoKeyboardKeys keys = new Native.TorvavoKeyboardKeys();
            int error = Native.TorvavoInput_GetKeyboardState(out keys);
            // A nonzero error skips the whole keyboard step, including the wait count; the mouse
            // is still polled.
            if (error == 0)
            {
                if (m_waitfornokeys)
                {
                    bool foundOne = false;
                    // Index 0 is not checked here.
                    for (int i = 1; i < m_lastkeys.Length; ++i)
                    {
                        if (keys.keys[i] > 0)
                        {
                            foundOne = true;
                            break;
                        }
                    }
                    if (!foundOne)
                    {
                        m_waitfornokeys = false;
                    }

                    // Increments on every successful poll while waiting, including the one that
                    // ends the wait; for example, the 1001st poll with a key still held ends it.
                    ++m_keyerrorcount;
                    if (m_keyerrorcount > 1000)
                    {
                        m_waitfornokeys = false;
                        // Seeding m_lastkeys from the current state means keys still held when the
                        // wait is forced to end raise no press event in the loop below.
                        for (int i = 0; i < m_lastkeys.Length; ++i)
                        {
                            byte key = keys.keys[i];
                            m_lastkeys[i] = (key > 0);
                        }
                    }
                }

                if (!m_waitfornokeys)
                {
                    // Runs in the same call that ended waiting mode, so that poll compares against
                    // m_lastkeys as they stood before the wait.
                    for (int i = 0; i < m_lastkeys.Length; ++i)
                    {
                        bool currentstate = keys.keys[i] > 0;
                        if (m_lastkeys[i] != currentstate)
                        {
                            m_lastkeys[i] = currentstate;
                            if (OnKeyboardKeyChange != null)
                            {
                                OnKeyboardKeyChange(this, new KeyboardKeyChangeEventArgs((byte)i, m_lastkeys[i]));
                            }
                        }
                    }
                }
            }

            {
                Native.TorvavoMouseButtons buttons = new Native.TorvavoMouseButtons();
                int x, y, z;
                error = Native.TorvavoInput_GetMouseState(out x, out y, out z, out buttons);
                if (error == 0)
                {
                    for (int i = 0; i < 8; ++i)
                    {
                        if (buttons.buttons[i] != m_lastbtns[i])
                        {
                            m_lastbtns[i] = buttons.buttons[i];
                            if (OnMouseButtonChange != null)
                            {
                                // Buttons are reported 1-based, so index 0 is button 1 and index 7
                                // is button 8.
                                OnMouseButtonChange(this, new MouseButtonChangeEventArgs(i + 1, m_lastbtns[i] > 0));
                            }
                        }
                    }
                    if (z != m_lastz)
                    {
                        m_lastz = z;
                        if (OnMouseWheelChange != null)
                        {
                            OnMouseWheelChange(this, new MouseWheelChangeEventArgs(m_lastz));
                        }
                    }
                }
            }
        }

        public void Reacquire()
        {
            Native.TorvavoInput_ReacquireKeyboard();
        }

        public void Dispose()
        {
            Native.TorvavoInput_Deinitialize();
        }
    }
}
