namespace BraveRia
{
    // Declarations

    /// <summary>
    /// Result of enumerating the children of a node
    /// </summary>
    public enum EnumNodesState
    {
        /// <summary>
        /// continue processing
        /// </summary>
        Continue,

        /// <summary>
        /// skip this node, but continue enuming child nodes
        /// </summary>
        SkipNode,

        /// <summary>
        /// quit enumerating entirely
        /// </summary>
        QuitEarly
    };
}
