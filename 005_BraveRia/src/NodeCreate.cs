using System;

namespace BraveRia
{
    /// <summary>
    /// Interface for creating nodes
    /// </summary>
    public interface ICreateNodes
    {
        /// <summary>
        /// Test whether a string is a known tag by the creator
        /// </summary>
        /// <param name="tag">string to test</param>
        /// <returns>true if and only if this string is a known tag</returns>
        bool IsKnown(string tag);

        /// <summary>
        /// Create a node
        /// </summary>
        /// <param name="tag">tag of the node to create</param>
        /// <param name="parent">parent of the new node</param>
        /// <returns>the created node</returns>
        Base Create(string tag, Base parent);
    }

    /// <summary>
    /// Interface for classes that provide tag/node mapping
    /// </summary>
    public interface ISchema
    {
        /// <summary>
        /// Get the validator
        /// </summary>
        IValidateNodes Validator
        {
            // Used when deciding whether a parsed element may be placed under the current node.
            get;
        }
        /// <summary>
        /// Get the creator
        /// </summary>
        ICreateNodes Creator
        {
            // Used to build a node for each tag that Creator reports as known.
            get;
        }
    }
    
    /// <summary>
    /// Delegate for a function called from Base.Create to construct a particular type.
    /// </summary>
	public delegate Base CreateHandler(Base parent);
}
