using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BraveRia
{
    /// <summary>
    /// A warning or error and the node it concerns
    /// </summary>
    public class MsgListItem
    {
        private Base m_node;
        private string m_msg;

        /// <summary>
        /// Constructor
        /// </summary>
        public MsgListItem(Base node, string msg)
        {
            m_node = node;
            m_msg = msg;
        }

        /// <summary>
        /// Node generating the message
        /// </summary>
        public Base Node
        {
            get
            {
                return m_node;
            }
            // Settable so ReplaceNode can re-point a message at a different node.
            set
            {
                m_node = value;
            }
        }

        /// <summary>
        /// The message
        /// </summary>
        public string Msg
        {
            get
            {
                return m_msg;
            }
        }
    }

    /// <summary>
    /// List of warnings and errors
    /// </summary>
    public class MsgList : IMsgList
    {
        private List<MsgListItem> m_warnings = new List<MsgListItem>();
        private List<MsgListItem> m_errors = new List<MsgListItem>();

        public void Reset()
        {
            m_warnings.Clear();
            m_errors.Clear();
        }

        public void AppendWarning(Base node, string msg)
        {
            m_warnings.Add(new MsgListItem(node, msg));
        }

        public void AppendError(Base node, string msg)
        {
            m_errors.Add(new MsgListItem(node, msg));
        }

        public bool IsEmpty
        {
            get
            {
                // Empty only when there are neither warnings nor errors.
                return 0 == m_warnings.Count && 0 == m_errors.Count;
            }
        }

        public ReadOnlyCollection<MsgListItem> Warnings
        {
            get
            {
                // AsReadOnly is a live view: messages appended later show up through a view taken
                // earlier.
                return m_warnings.AsReadOnly();
            }
        }

        public ReadOnlyCollection<MsgListItem> Errors
        {
            get
            {
                return m_errors.AsReadOnly();
            }
        }

        /// <summary>
        /// Nodes match by reference, not by tag or attributes. Messages for other nodes are left
        /// alone.
        /// </summary>
        public void ReplaceNode(Base current, Base replacement)
        {
            foreach (MsgListItem item in m_warnings.FindAll(delegate(MsgListItem i) { return i.Node == current; }))
            {
                item.Node = replacement;
            }
            foreach (MsgListItem item in m_errors.FindAll(delegate(MsgListItem i) { return i.Node == current; }))
            {
                item.Node = replacement;
            }
        }
    }
}
