using System;

namespace AldeRia
{
    /// <summary>
    /// A serializable clipboard format for temporal information.
    /// </summary>
    [Serializable]
    sealed internal class TemporalClipboard
    {
        /// <summary>
        /// Serializable so the command and its time can go through the clipboard together. Only
        /// these two values are kept, with no name or display state.
        /// </summary>
        uint m_time;
        Guid m_guid = Guid.Empty;

        /// <summary>
        /// Creates a clipboard item holding the given information.
        /// </summary>
        /// <param name="command">The command to be held.</param>
        /// <param name="time">The time to be held.</param>
        public TemporalClipboard(Guid command, uint time)
        {
            m_guid = command;
            m_time = time;
        }


        /// <summary>
        /// The command to be stored in the clip.
        /// </summary>
        public Guid Command
        {
            get { return m_guid; }
        }

        /// <summary>
        /// The time to be stored in the clip.
        /// </summary>
        public uint Time
        {
            get { return m_time; }
        }
    }
}
