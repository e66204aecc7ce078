using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

using Telranix.MediaExpert.Editor.PropertySystem;

using ReswSource = Telranix.MediaExpert.Editor.Properties.Resources;

namespace Telranix.MediaExpert.Editor.Effects
{
  /// <summary>Represents a shader effect that can be applied to a single objects. </summary>
  public sealed class BrightnessContrastEffect : ShaderEffectBase
  {
    /// <summary>Identifies the <see cref="Brightness"/> dependency property.</summary>
    public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register(
      "Brightness", typeof(double), typeof(BrightnessContrastEffect), new UIPropertyMetadata(.15, PixelShaderConstantCallback(0)));

    /// <summary>Identifies the <see cref="Contrast"/> dependency property.</summary>
    public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register(
      "Contrast", typeof(double), typeof(BrightnessContrastEffect), new UIPropertyMetadata(.15, PixelShaderConstantCallback(1)));

    /// <summary>Identifies the <see cref="Input"/> dependency property.</summary>
    public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(BrightnessContrastEffect), 0);

    /// <summary>Initializes a new instance of the <see cref="BrightnessContrastEffect"/> class.</summary>
    public BrightnessContrastEffect()
      : base("BrightnessContrast.ps")
    {
      // Sends the .15 defaults to registers c0 and c1 at construction. Without these calls the
      // shader would not get them until a property is set, because callbacks fire only on change.
      UpdateShaderValue(BrightnessProperty);
      UpdateShaderValue(ContrastProperty);
      // Input binds the rendered content to sampler register 0, the same slot every effect here
      // uses.
      UpdateShaderValue(InputProperty);
    }

    /// <summary>Gets or sets the <c>Brightness</c> shader effect property.</summary>
    [PropertyEntry]
    public double Brightness { get { return (double)GetValue(BrightnessProperty); } set { SetValue(BrightnessProperty, value); } }

    /// <summary>Gets or sets the <c>Contrast</c> shader effect property.</summary>
    [PropertyEntry]
    public double Contrast { get { return (double)GetValue(ContrastProperty); } set { SetValue(ContrastProperty, value); } }

    /// <summary>Gets or sets the <c>Input</c> shader effect property.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Brush Input { get { return (Brush)GetValue(InputProperty); } set { SetValue(InputProperty, value); } }
  }
}
