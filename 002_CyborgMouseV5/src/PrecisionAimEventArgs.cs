using System;

namespace CyborgMouse_V5
{
    /// <summary>
    /// EventArgs for the precision amim changed values
    /// </summary>
    public class PrecisionAimEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor, so handlers all see the value that was raised.
        /// </summary>
        private int m_value;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">Precision aim value</param>
        public PrecisionAimEventArgs(int value)
        {
            m_value = value;
        }

        /// <summary>
        /// Precision aim value
        /// </summary>
        public int Value
        {
            get { return m_value; }
        }
    }
}
