namespace Zalvazo.Dragging
{
    /// <summary>
    /// Position of the cursor hot spot on the drag image.
    /// </summary>
    public enum CursorHotSpot : int
    {
        /// <summary>
        /// The int values are explicit, so reordering the members does not change their stored
        /// numbers.
        /// </summary>
        TopLeft = 0,
        TopRight = 1,
        BottomRight = 2,
        BottomLeft = 3,
        Center = 4
    }

    /// <summary>
    /// When a dragged item is removed from its container.
    /// </summary>
    public enum DragDropBehaviour : int
    {
        RemoveOnDrag = 0,
        RemoveOnDrop = 1
    }
}
