using System;

namespace AldeRia
{
    /// <summary>
    /// A serializable clipboard format for cycling command information.
    /// </summary>
    [Serializable]
    sealed internal class CycleClipboard
    {
        /// <summary>
        /// Serializable so it can go through the clipboard. Only the command Guid is kept, with no
        /// name or display state.
        /// </summary>
        Guid m_guid = Guid.Empty;

        /// <summary>
        /// Creates a clipboard item holding the given information.
        /// </summary>
        /// <param name="command">Command in the cycle sequence.</param>
        public CycleClipboard(Guid command)
        {
            m_guid = command;
        }


        /// <summary>
        /// The command to be stored in the clip.
        /// </summary>
        public Guid Command
        {
            get { return m_guid; }
        }
    }
}
