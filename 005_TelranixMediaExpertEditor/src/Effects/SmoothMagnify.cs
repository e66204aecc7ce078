using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// This effect magnifies a bitmap around a circle.
    /// </summary>
    public sealed class SmoothMagnify : WpfEffect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SmoothMagnify"/> class.
        /// </summary>
        public SmoothMagnify()
        {
            DisplayInfo.SetDisplayName(this, Resources.SmoothMagnifyDisplayName);
            Effect = new SmoothMagnifyEffect();

            // Three handles are bound by name: centre point, inner radius and outer radius. Unlike
            // Ripple and Swirl, this class does not set the centre from the mouse itself.
            AdornerBindingSet bindings = AdornerBinding.GetBindings(this);
            bindings.Add(new AdornerBinding("SmoothMagnifyCenterPointAdorner"));
            bindings.Add(new AdornerBinding("SmoothMagnifyInnerRadiusAdorner"));
            bindings.Add(new AdornerBinding("SmoothMagnifyOuterRadiusAdorner"));
        }
    }
}
