using System.ComponentModel;
using System.Windows.Media.Effects;

using Telranix.MediaExpert.Editor.PropertySystem;

using ReswSource = Telranix.MediaExpert.Editor.Properties.Resources;

namespace Telranix.MediaExpert.Editor.Effects
{
  /// <summary>A wrapper class for the <see cref="MagnifyEffect"/> shader effect type.</summary>
  public sealed class Magnify : WpfEffect
  {
    /// <summary>Initializes a new instance of the <see cref="Magnify"/> class.</summary>
    public Magnify()
    {
      DisplayInfo.SetDisplayName(this, ReswSource.MagnifyDisplayName);

      AdornerBindingSet bindings = AdornerBinding.GetBindings(this);

      // Adorners are named by string only. These names are not checked at compile time, so a
      // renamed adorner has to be renamed here too.
      bindings.Add(new AdornerBinding("MagnifyEffectCenterPointAdorner"));
      bindings.Add(new AdornerBinding("MagnifyEffectRadiusAdorner"));

      Effect = new MagnifyEffect();
    }
  }
}
