/*
 * Carries an integer mouse mode as event data; the value is set once in the constructor and only
 * read afterwards.
 */
using System;

namespace CyborgMouse_V5
{
    class MouseModeEventArgs : EventArgs
    {
        private Int32 m_mode;

        public MouseModeEventArgs(Int32 Mode)
        {
            m_mode = Mode;
        }//MouseModeEventArgs
        public Int32 Mode
        {
            get 
            {
                return m_mode;
            }
        }//Mode
    }//MouseModeEventArgs
}//CyborgMouse_V5
