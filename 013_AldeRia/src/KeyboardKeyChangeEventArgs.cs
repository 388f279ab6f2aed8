/*
 * Immutable event data for one keyboard change: the key's index in the poller's 256-entry state
 * array and whether it is now held.
 */
using System;

namespace AldeRia
{
    public class KeyboardKeyChangeEventArgs : EventArgs
    {
        private readonly byte m_key;
        private readonly bool m_pressed;

        public KeyboardKeyChangeEventArgs(byte key, bool pressed)
        {
            this.m_key = key;
            this.m_pressed = pressed;
        }

        public byte Key
        {
            get { return m_key; }
        }

        public bool Pressed
        {
            get { return m_pressed; }
        }
    }
}
