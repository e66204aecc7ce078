using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.MediaExpert.Editor.PropertySystem;

namespace Telranix.MediaExpert.Editor.Effects
{
  /// <summary>Represents a shader effect that can be applied to a single objects. </summary>
  public sealed class HueAdjustEffect : ShaderEffectBase
  {
    /// <summary>Identifies the <see cref="Hue"/> dependency property.</summary>
    public static readonly DependencyProperty HueProperty = DependencyProperty.Register(
      "Hue", typeof(double), typeof(HueAdjustEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));

    /// <summary>Identifies the <see cref="Input"/> dependency property.</summary>
    public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(HueAdjustEffect), 0);

    /// <summary>Initializes a new instance of the <see cref="HueAdjustEffect"/> class.</summary>
    public HueAdjustEffect()
      : base("HueAdjustEffect.ps")
    {
      // Sends the 0.0 hue default to register c0 and binds the input to sampler 0. Callbacks fire
      // only on change, so without these calls the starting values would not be sent.
      UpdateShaderValue(HueProperty);
      UpdateShaderValue(InputProperty);
    }

    /// <summary>Gets or sets the <c>Hue</c> shader effect property.</summary>
    [PropertyEntry]
    public double Hue { get { return (double)GetValue(HueProperty); } set { SetValue(HueProperty, value); } }

    /// <summary>Gets or sets the <c>Input</c> shader effect property.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Brush Input { get { return (Brush)GetValue(InputProperty); } set { SetValue(InputProperty, value); } }
  }
}
