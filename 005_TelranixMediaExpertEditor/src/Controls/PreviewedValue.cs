namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// Specifies the previewed value.
    /// </summary>
    public enum PreviewedValue
    {
        /// <summary>
        /// Indexed color space + alpha value
        /// </summary>
        ScA,
        /// <summary>
        /// HLS Hue value
        /// </summary>
        HlsH,
        /// <summary>
        /// HLS Lightness value
        /// </summary>
        HlsL,
        /// <summary>
        /// HLS Saturation value
        /// </summary>
        HlsS,
        /// <summary>
        /// HSB Brightness value
        /// </summary>
        HsbB,
        /// <summary>
        /// HSB Hue value
        /// </summary>
        HsbH,
        /// <summary>
        /// HSB Saturation value
        /// </summary>
        HsbS,
        /// <summary>
        /// Scalable color space + blue component
        /// </summary>
        ScB,
        /// <summary>
        /// Scalable color space + green component
        /// </summary>
        ScG,
        /// <summary>
        /// Scalable color space + red component
        /// </summary>
        ScR,
        /// <summary>
        /// CMYK Black component
        /// </summary>
        Black,
        /// <summary>
        /// CMYK Cyan component
        /// </summary>
        Cyan,
        /// <summary>
        /// CMYK Magenta component
        /// </summary>
        Magenta,
        /// <summary>
        /// CMYK Yellow component
        /// </summary>
        Yellow
    }
}
