namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Specifies modality of a flood fill operation to be handled by a tool.
    /// </summary>
    public enum FloodMode
    {
        /// <summary>
        /// Selects all the pixels in the document that match the original color.
        /// </summary>
        Global,
        /// <summary>
        /// Selects only the contiguous pixels in the document that match the original color.
        /// </summary>
        Contiguous
    }
}
