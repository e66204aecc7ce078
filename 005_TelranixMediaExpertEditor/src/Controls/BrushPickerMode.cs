namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// Specifies the mode of the brush picker. The mode indicates the type of
    /// brush being defined.
    /// </summary>
    public enum BrushPickerMode
    {
        /// <summary>
        /// Unspecified brush type.
        /// </summary>
        None,
        /// <summary>
        /// The brush being defined is a linear gradient brush.
        /// </summary>
        Gradient,
        /// <summary>
        /// The brush being defined is an image brush.
        /// </summary>
        Image,
        /// <summary>
        /// The brush being defined is a solid color brush.
        /// </summary>
        Solid,
    }
}
