using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// This effect pixelates a bitmap.
    /// </summary>
    public sealed class Pixelate : WpfEffect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Pixelate"/> class.
        /// </summary>
        public Pixelate()
        {
            DisplayInfo.SetDisplayName(this, Resources.PixelateDisplayName);
            // No adorners are bound, so unlike Ripple and Swirl this filter adds no on-image
            // handles.
            Effect = new PixelateEffect();
        }
    }
}
