/*
 * Carries one flag, set at construction and read through Oked, telling whether an in-place edit
 * finished with OK.
 */
using System;

namespace AldeRia.Utils
{
    public class InplaceEditFinishedEventArgs : EventArgs
    {
        private bool m_ok;
        public InplaceEditFinishedEventArgs(bool oked)
        {
            m_ok = oked;
        }

        public bool Oked
        {
            get
            {
                return m_ok;
            }
        }
    }
}
