using System;

namespace Zalvazo.Interfaces
{
    /// <summary>
    /// Represents an interface for dragged items.
    /// </summary>
    public interface IDraggable
    {
        /// <summary>
        /// The container for the item.
        /// </summary>
        Interfaces.IDroppable Container { get; }

        /// <summary>
        /// The dragged item.
        /// </summary>
        Interfaces.IDraggable Dragged { get; }
    }
  
    /// <summary>
    /// Represents an interface for drop targets.
    /// </summary>
    public interface IDroppable
    {
        /// <summary>
        /// Called when dropping an item.
        /// </summary>
        bool Add(IDraggable item);

        /// <summary>
        /// Called when dragging an item (the returned item is the
        /// one actually dragged).
        /// </summary>
        IDraggable Remove(Object item);

        /// <summary>
        /// Called to check if drop is allowed.
        /// </summary>
        bool CanAdd(IDraggable item);
    }
}
