namespace BraveRia
{
    /// <summary>
    /// Interface for validating tag creation
    /// </summary>
    public interface IValidateNodes
    {

        /// <summary>
        /// Top-down pre-process before any nodes created
        /// </summary>
        void Starting();

        /// <summary>
        /// Determine whether or not a node is allowed as a child of the current node
        /// </summary>
        /// <param name="pp">tag and attributes of child node</param>
        bool MoveToChild(ParseParams pp);

        /// <summary>
        /// Top-down validation as node is handled
        /// </summary>
        /// <param name="pp">tag and parent of element tag</param>
        bool StartElement(ParseParams pp);

        /// <summary>
        /// Bottom-up validation for end of element
        /// </summary>
        /// <param name="pp">tag and parent of element tag</param>
        bool EndElement(ParseParams pp);

        /// <summary>
        /// Return validation hierarchy to parent
        /// </summary>
        void ReturnToParent();

        /// <summary>
        /// Done with all nodes, do final validation
        /// </summary>
        void Finishing();
    }
    
    /// <summary>
    /// Helper class to validate or create nodes
    /// </summary>
    public class ValidatingPersistParams
    {
        private Base m_node;
        /// <summary>
        /// Optional; null when the single-argument constructor is used, so users must check before
        /// reporting.
        /// </summary>
        private IMsgSink m_msgSink = null;

        /// <summary>
        /// Get node involved in persist
        /// </summary>
        public Base Node
        {
            get
            {
                return m_node;
            }
            set
            {
                m_node = value;
            }
        }

        /// <summary>
        /// Get/set Message sink
        /// </summary>
        public IMsgSink MsgSink
        {
            get
            {
                return m_msgSink;
            }
            set
            {
                m_msgSink = value;
            }
        }

        /// <summary>
        /// Constuctor
        /// </summary>
        /// <param name="node">current node</param>
        /// <param name="msgSink">message sink</param>
        public ValidatingPersistParams(Base node, IMsgSink msgSink)
        {
            m_node = node;
            m_msgSink = msgSink;
        }

        /// <summary>
        /// Constuctor
        /// </summary>
        /// <param name="node">current node</param>
        public ValidatingPersistParams(Base node)
            : this(node, null)
        {
        }
   }
}
