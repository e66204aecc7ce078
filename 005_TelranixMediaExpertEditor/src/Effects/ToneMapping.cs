using System.Diagnostics.CodeAnalysis;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// This effect adjusts the darkness or lightness of the pixels within a specified radius around a specified point
    /// </summary>
    public sealed class ToneMapping : WpfEffect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToneMapping"/> class.
        /// </summary>
        public ToneMapping()
        {
            DisplayInfo.SetDisplayName(this, Resources.ToneMappingDisplayName);

            // Two handles are bound by name, a centre point and a radius. Unlike Ripple and Swirl,
            // this class adds no mouse handling of its own.
            AdornerBindingSet bindings = AdornerBinding.GetBindings(this);
            bindings.Add(new AdornerBinding("ToneMappingCenterPointAdorner"));
            bindings.Add(new AdornerBinding("ToneMappingRadiusAdorner"));

            Effect = new ToneMappingEffect();
        }
    }
}
