namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// Specifies the color space.
    /// </summary>
    public enum ColorSpace
    {
        /// <summary>
        /// Red-Green-Blue color space.
        /// </summary>
        Rgb,
        /// <summary>
        /// Hue-Saturation-Brightness color space.
        /// </summary>
        Hsb,
        /// <summary>
        /// Hue-Lightness-Saturation color space.
        /// </summary>
        Hls,
        /// <summary>
        /// Cyan-Magenta-Yellow-Black Key color space.
        /// </summary>
        Cmyk
    }
}
