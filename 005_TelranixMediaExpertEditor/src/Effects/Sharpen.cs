using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// This effect focuses a bitmap by applying a weighted difference of a pixel and its surrounding pixels.
    /// </summary>
    public sealed class Sharpen : WpfEffect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Sharpen"/> class.
        /// </summary>
        public Sharpen()
        {
            DisplayInfo.SetDisplayName(this, Resources.SharpenDisplayName);
            Effect = new SharpenEffect();
        }

        /// <summary>
        /// Method default implementation for a size changed.
        /// </summary>
        /// <param name="oldValue">A <see cref="System.Windows.Size"/> instance that describes the image old size.</param>
        /// <param name="newValue">A <see cref="System.Windows.Size"/> instance that describes the image new size.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Catching all exceptions and send them to the CrashCatcher object.")]
        protected override void OnSizeChanged(Size oldValue, Size newValue)
        {
            // The new size goes to the shader's Size register so sharpening follows the image
            // dimensions; until the first call it stays at the 800 by 600 default. The as-cast
            // skips the update when Effect is null or another type.
            var effect = Effect as SharpenEffect;
            if (effect != null)
            {
                effect.Size = newValue;
            }
        }
    }
}
