namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// Specifies how to split the artboard.
    /// </summary>
    public enum ArtboardSplitMode
    {
        /// <summary>
        /// The artboard will not be splitted. It will be displayed entirely.
        /// </summary>
        None,
        /// <summary>
        /// The artboard will be splitted horizontally(left and right side).
        /// Only the left part of the artboard will be displayed.
        /// </summary>
        Horizontal,
        /// <summary>
        /// The artboard will be splitted horizontaly(left and right side)
        /// with a small part of both splitted bounds displayed.
        /// </summary>
        HorizontalContinuous,
        /// <summary>
        /// The artboard will be splitted vertically(upper and lower side).
        /// Only the upper part of the artboard will be displayed.
        /// </summary>
        Vertical,
        /// <summary>
        /// The artboard will be splitted vertically(upper and lower side)
        /// with a small part of both splitted bounds displayed.
        /// </summary>
        VerticalContinuous
    }
}
