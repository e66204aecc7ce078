using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

using Telranix.MediaExpert.Editor.PropertySystem;

using ReswSource = Telranix.MediaExpert.Editor.Properties.Resources;

namespace Telranix.MediaExpert.Editor.Effects
{
  /// <summary>Represents a shader effect that can be applied to a single objects. </summary>
  public sealed class ColorBalanceEffect : ShaderEffectBase
  {
    /// <summary>Identifies the <see cref="HighlightBlue"/> dependency property.</summary>
    public static readonly DependencyProperty
      HighlightBlueProperty = DependencyProperty.Register(
      "HighlightBlue", typeof(double), typeof(ColorBalanceEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(8)));

    /// <summary>Identifies the <see cref="HighlightGreen"/> dependency property.</summary>
    public static readonly DependencyProperty
      HighlightGreenProperty = DependencyProperty.Register(
      "HighlightGreen", typeof(double), typeof(ColorBalanceEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(7)));

    /// <summary>Identifies the <see cref="HighlightRed"/> dependency property.</summary>
    public static readonly DependencyProperty
      HighlightRedProperty = DependencyProperty.Register(
      "HighlightRed", typeof(double), typeof(ColorBalanceEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(6)));

    /// <summary>Identifies the <see cref="Input"/> dependency property.</summary>
    public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(ColorBalanceEffect), 0);

    /// <summary>Identifies the <see cref="MidBlue"/> dependency property.</summary>
    public static readonly DependencyProperty
      MidBlueProperty = DependencyProperty.Register(
      "MidBlue", typeof(double), typeof(ColorBalanceEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(5)));

    /// <summary>Identifies the <see cref="MidGreen"/> dependency property.</summary>
    public static readonly DependencyProperty
      MidGreenProperty = DependencyProperty.Register(
      "MidGreen", typeof(double), typeof(ColorBalanceEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(4)));

    /// <summary>Identifies the <see cref="MidRed"/> dependency property.</summary>
    public static readonly DependencyProperty
      MidRedProperty = DependencyProperty.Register(
      "MidRed", typeof(double), typeof(ColorBalanceEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(3)));

    /// <summary>Identifies the <see cref="PreserveLightness"/> dependency property.</summary>
    public static readonly DependencyProperty
      PreserveLightnessProperty = DependencyProperty.Register(
      "PreserveLightness", typeof(bool), typeof(ColorBalanceEffect), new UIPropertyMetadata(true, HandlePreserveLightnessChanged));

    /// <summary>Identifies the <c>PreserveLightnessInternal</c> dependency property.</summary>
    private static readonly DependencyProperty PreserveLightnessInternalProperty = DependencyProperty.Register(
      "PreserveLightnessInternal", typeof(double), typeof(ColorBalanceEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(9)));

    /// <summary>Identifies the <see cref="ShadowBlue"/> dependency property.</summary>
    public static readonly DependencyProperty
      ShadowBlueProperty = DependencyProperty.Register(
      "ShadowBlue", typeof(double), typeof(ColorBalanceEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2)));

    /// <summary>Identifies the <see cref="ShadowGreen"/> dependency property.</summary>
    public static readonly DependencyProperty
      ShadowGreenProperty = DependencyProperty.Register(
      "ShadowGreen", typeof(double), typeof(ColorBalanceEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(1)));

    /// <summary>Identifies the <see cref="ShadowRed"/> dependency property.</summary>
    public static readonly DependencyProperty
      ShadowRedProperty = DependencyProperty.Register(
      "ShadowRed", typeof(double), typeof(ColorBalanceEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));

    /// <summary>Initializes a new instance of the <see cref="ColorBalanceEffect"/> class.</summary>
    public ColorBalanceEffect()
      : base("ColorBalance.ps")
    {
      // Register layout: c0–c2 hold shadow red, green and blue; c3–c5 mid; c6–c8 highlight; c9 the
      // lightness flag. All colour defaults are 0.0, and these calls send them at construction
      // because callbacks fire only on change. The order of the calls is free, since each targets
      // its own register.
      UpdateShaderValue(HighlightBlueProperty);
      UpdateShaderValue(HighlightGreenProperty);
      UpdateShaderValue(HighlightRedProperty);
      // The internal value is sent instead of PreserveLightness. The change handler runs only when
      // the bool changes, so the internal default of 1.0 has to stay in step with the bool's
      // default of true. Otherwise the shader would start out of step with the panel.
      UpdateShaderValue(PreserveLightnessInternalProperty);
      UpdateShaderValue(MidBlueProperty);
      UpdateShaderValue(MidGreenProperty);
      // Within each band the register index rises red, green, blue, which is the reverse of the
      // order of these calls. A new channel property needs both its own register and a call here.
      UpdateShaderValue(MidRedProperty);
      UpdateShaderValue(ShadowBlueProperty);
      UpdateShaderValue(ShadowGreenProperty);
      UpdateShaderValue(ShadowRedProperty);
      // Input is sent last, but any position works; it binds sampler register 0.
      UpdateShaderValue(InputProperty);
    }

    /// <summary>Gets or sets the <c>HighlightBlue</c> shader effect property.</summary>
    [PropertyEntry]
    public double HighlightBlue { get { return (double)GetValue(HighlightBlueProperty); } set { SetValue(HighlightBlueProperty, value); } }

    /// <summary>Gets or sets the <c>HighlightGreen</c> shader effect property.</summary>
    [PropertyEntry]
    public double HighlightGreen { get { return (double)GetValue(HighlightGreenProperty); } set { SetValue(HighlightGreenProperty, value); } }

    /// <summary>Gets or sets the <c>HighlightRed</c> shader effect property.</summary>
    [PropertyEntry]
    public double HighlightRed { get { return (double)GetValue(HighlightRedProperty); } set { SetValue(HighlightRedProperty, value); } }

    /// <summary>Gets or sets the <c>Input</c> shader effect property.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Brush Input { get { return (Brush)GetValue(InputProperty); } set { SetValue(InputProperty, value); } }

    /// <summary>Gets or sets the <c>MidBlue</c> shader effect property.</summary>
    [PropertyEntry]
    public double MidBlue { get { return (double)GetValue(MidBlueProperty); } set { SetValue(MidBlueProperty, value); } }

    /// <summary>Gets or sets the <c>MidGreen</c> shader effect property.</summary>
    [PropertyEntry]
    public double MidGreen { get { return (double)GetValue(MidGreenProperty); } set { SetValue(MidGreenProperty, value); } }

    /// <summary>Gets or sets the <c>MidRed</c> shader effect property.</summary>
    [PropertyEntry]
    public double MidRed { get { return (double)GetValue(MidRedProperty); } set { SetValue(MidRedProperty, value); } }

    /// <summary>Gets or sets the <c>PreserveLightness</c> shader effect property.</summary>
    [PropertyEntry]
    public bool PreserveLightness { get { return (bool)GetValue(PreserveLightnessProperty); } set { SetValue(PreserveLightnessProperty, value); } }

    /// <summary>Handles changes to the <see cref="PreserveLightness"/> dependency property.</summary>
    /// <param name="o">The <see cref="ColorBalanceEffect"/> instance that changed.</param>
    /// <param name="e">Event arguments.</param>
    private static void HandlePreserveLightnessChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      // Shader constants are floating point, so the bool is mirrored into a double in register c9:
      // true becomes 1.0 and false 0.0. PreserveLightness itself has no register.
      o.SetValue(PreserveLightnessInternalProperty, ((bool)e.NewValue) ? 1.0 : 0.0);
    }

    /// <summary>Gets or sets the <c>ShadowBlue</c> shader effect property.</summary>
    [PropertyEntry]
    public double ShadowBlue { get { return (double)GetValue(ShadowBlueProperty); } set { SetValue(ShadowBlueProperty, value); } }

    /// <summary>Gets or sets the <c>ShadowGreen</c> shader effect property.</summary>
    [PropertyEntry]
    public double ShadowGreen { get { return (double)GetValue(ShadowGreenProperty); } set { SetValue(ShadowGreenProperty, value); } }

    /// <summary>Gets or sets the <c>ShadowRed</c> shader effect property.</summary>
    [PropertyEntry]
    public double ShadowRed { get { return (double)GetValue(ShadowRedProperty); } set { SetValue(ShadowRedProperty, value); } }
  }
}
