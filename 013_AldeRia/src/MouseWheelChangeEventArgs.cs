/*
 * Immutable event data carrying the absolute wheel position from the poller, not the change since
 * the last event.
 */
using System;

namespace AldeRia
{
    public class MouseWheelChangeEventArgs : EventArgs
    {
        private readonly int m_value;

        public MouseWheelChangeEventArgs(int value)
        {
            this.m_value = value;
        }

        public int Value
        {
            get { return m_value; }
        }
    }
}
