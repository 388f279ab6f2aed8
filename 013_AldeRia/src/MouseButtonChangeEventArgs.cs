/*
 * Immutable event data for one mouse button change; DirectInputPoller numbers buttons 1 to 8 and
 * sets Pressed when the raw value is nonzero.
 */
using System;

namespace AldeRia
{
    public class MouseButtonChangeEventArgs : EventArgs
    {
        private readonly int m_button;
        private readonly bool m_pressed;

        public MouseButtonChangeEventArgs(int button, bool pressed)
        {
            this.m_button = button;
            this.m_pressed = pressed;
        }

        public int Button
        {
            get { return m_button; }
        }

        public bool Pressed
        {
            get { return m_pressed; }
        }
    }
}
