namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Specifies the current editing mode.
    /// </summary>
    public enum EditMode
    {
        /// <summary>
        /// Any other mode.
        /// </summary>
        Other = 0,
        Undefined = Other,
        /// <summary>
        /// An element is being drawn.
        /// </summary>
        ElementDrawing = 1,
        /// <summary>
        /// An element is being pointed at.
        /// </summary>
        ElementPointing = 2,
        /// <summary>
        /// A selection is being drawn.
        /// </summary>
        SelectionDrawing = 3,
        /// <summary>
        /// A selection is being pointed at.
        /// </summary>
        SelectionPointing = 4,
    }
}
