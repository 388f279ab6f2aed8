using System.Collections.ObjectModel;

namespace BraveRia
{
    /// <summary>
    /// Interface for object containing message list
    /// </summary>
    public interface IMsgSink
    {
        /// <summary>
        /// Resets the sink
        /// </summary>
        void Reset();

        /// <summary>
        /// Append a warning message
        /// </summary>
        /// <param name="node">node generating this warning</param>
        /// <param name="msg">warning message</param>
        void AppendWarning(Base node, string msg);
        /// <summary>
        /// Append an error message
        /// </summary>
        /// <param name="node">node generating this error</param>
        /// <param name="msg">error message</param>
        void AppendError(Base node, string msg);
    }

    /// <summary>
    /// Interface for a list of warnings and errors
    /// </summary>
    public interface IMsgList : IMsgSink
    {
        /// <summary>
        /// Test whether list is empty
        /// </summary>
        bool IsEmpty
        {
            get;
        }

        /// <summary>
        /// Get warnings
        /// </summary>
        ReadOnlyCollection<MsgListItem> Warnings
        {
            get;
        }

        /// <summary>
        /// Get errors
        /// </summary>
        ReadOnlyCollection<MsgListItem> Errors
        {
            get;
        }

        /// <summary>
        /// Replace a node when its type has changed
        /// </summary>
        /// <param name="current">current version of the node</param>
        /// <param name="replacement">new version of the node</param>
        void ReplaceNode(Base current, Base replacement);
    }
}
