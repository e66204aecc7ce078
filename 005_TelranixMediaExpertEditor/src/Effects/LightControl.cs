using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

using Telranix.MediaExpert.Editor.PropertySystem;

using ReswSource = Telranix.MediaExpert.Editor.Properties.Resources;

namespace Telranix.MediaExpert.Editor.Effects
{
  /// <summary>A wrapper class for the <see cref="LightControlEffect"/> shader effect type.</summary>
  public sealed class LightControl : WpfEffect
  {
    /// <summary>Initializes a new instance of the <see cref="LightControl"/> class.</summary>
    public LightControl()
    {
      // The wrapper's display name comes from the resource table. The effect's own properties get
      // their names from PropertyEntry keys instead.
      DisplayInfo.SetDisplayName(this, ReswSource.LightControlDisplayName);
      // Each LightControl creates its own LightControlEffect, so settings are never shared between
      // wrappers.
      Effect = new LightControlEffect();
    }
  }

  /// <summary>Represents a shader effect that can be applied to a single objects. </summary>
  public sealed class LightControlEffect : ShaderEffectBase
  {
    /// <summary>Identifies the <see cref="Highlights"/> dependency property.</summary>
    public static readonly DependencyProperty
      HighlightsProperty = DependencyProperty.Register(
      "Highlights", typeof(double), typeof(LightControlEffect), new UIPropertyMetadata(.6, PixelShaderConstantCallback(2)));

    /// <summary>Identifies the <see cref="Midtones"/> dependency property.</summary>
    public static readonly DependencyProperty
      MidtonesProperty = DependencyProperty.Register(
      "Midtones", typeof(double), typeof(LightControlEffect), new UIPropertyMetadata(-.6, PixelShaderConstantCallback(1)));

    /// <summary>Identifies the <see cref="Input"/> dependency property.</summary>
    public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(LightControlEffect), 0);

    /// <summary>Identifies the <see cref="Shadows"/> dependency property.</summary>
    public static readonly DependencyProperty
      ShadowsProperty = DependencyProperty.Register(
      "Shadows", typeof(double), typeof(LightControlEffect), new UIPropertyMetadata(-.3, PixelShaderConstantCallback(0)));

    /// <summary>Initializes a new instance of the <see cref="LightControlEffect"/> class.</summary>
    public LightControlEffect()
      : base("LightControl.ps")
    {
      // Property-changed callbacks fire only when a value changes. Without these calls, the
      // defaults (.6 to c2, -.6 to c1, -.3 to c0) would not be sent until a property is set.
      UpdateShaderValue(InputProperty);
      // The calls can go in any order, since each one targets its own register. Input binds
      // sampler register 0.
      UpdateShaderValue(HighlightsProperty);
      UpdateShaderValue(MidtonesProperty);
      UpdateShaderValue(ShadowsProperty);
    }

    /// <summary>Gets or sets the <c>Highlights</c> shader effect property.</summary>
    [PropertyEntry(DisplayNameKey = "Highlights", TemplateKey = "-1To1PercentWithoutUnitTemplate")]
    public double Highlights { get { return (double)GetValue(HighlightsProperty); } set { SetValue(HighlightsProperty, value); } }

    /// <summary>Gets or sets the <c>Midtones</c> shader effect property.</summary>
    [PropertyEntry(DisplayNameKey = "Midtones", TemplateKey = "-1To1PercentWithoutUnitTemplate")]
    public double Midtones { get { return (double)GetValue(MidtonesProperty); } set { SetValue(MidtonesProperty, value); } }

    /// <summary>Gets or sets the <c>Input</c> shader effect property.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Brush Input { get { return (Brush)GetValue(InputProperty); } set { SetValue(InputProperty, value); } }

    /// <summary>Gets or sets the <c>Shadows</c> shader effect property.</summary>
    [PropertyEntry(DisplayNameKey = "Shadows", TemplateKey = "-1To1PercentWithoutUnitTemplate")]
    public double Shadows { get { return (double)GetValue(ShadowsProperty); } set { SetValue(ShadowsProperty, value); } }
  }
}
