using System.Windows;

namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// Represents a pixel color.
    /// </summary>
    public struct PixelColor
    {
        /// <summary>
        /// Gets or sets the component blue.
        /// </summary>
        public byte Blue;
        /// <summary>
        /// Gets or sets the component green.
        /// </summary>
        public byte Green;
        /// <summary>
        /// Gets or sets the component red.
        /// </summary>
        public byte Red;
        /// <summary>
        /// Gets or sets the component alpha.
        /// </summary>
        public byte Alpha;
    }
}
