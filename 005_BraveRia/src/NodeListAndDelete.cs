using System;

namespace BraveRia
{
    /// <summary>
    /// Delegate for enumerating nodes
    /// </summary>
    /// <param name="node">node visited</param>
    /// <returns>state of enumeration</returns>
    public delegate EnumNodesState EnumNodesProc(Base node);
}
