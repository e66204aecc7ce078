using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

using Telranix.MediaExpert.Editor.PropertySystem;

using ReswSource = Telranix.MediaExpert.Editor.Properties.Resources;

namespace Telranix.MediaExpert.Editor.Effects
{
  /// <summary>A wrapper class for the <see cref="LightStreakEffect"/> shader effect type.</summary>
  public sealed class LightStreak : WpfEffect
  {
    /// <summary>Initializes a new instance of the <see cref="LightStreak"/> class.</summary>
    public LightStreak()
    {
      DisplayInfo.SetDisplayName(this, ReswSource.LightStreakDisplayName);
      // Each wrapper creates its own effect instance.
      Effect = new LightStreakEffect();
    }
  }

  /// <summary>Represents a shader effect that can be applied to a single objects. </summary>
  public sealed class LightStreakEffect : ShaderEffectBase
  {
    /// <summary>Identifies the <see cref="Attenuation"/> dependency property.</summary>
    public static readonly DependencyProperty
      AttenuationProperty = DependencyProperty.Register(
      "Attenuation", typeof(double), typeof(LightStreakEffect), new UIPropertyMetadata(.25, PixelShaderConstantCallback(2)));

    /// <summary>Identifies the <see cref="BrightThreshold"/> dependency property.</summary>
    public static readonly DependencyProperty
      BrightThresholdProperty = DependencyProperty.Register(
      "BrightThreshold", typeof(double), typeof(LightStreakEffect), new UIPropertyMetadata(.5, PixelShaderConstantCallback(0)));

    /// <summary>Identifies the <see cref="Direction"/> dependency property.</summary>
    public static readonly DependencyProperty
      DirectionProperty = DependencyProperty.Register(
      "Direction", typeof(double), typeof(LightStreakEffect), new UIPropertyMetadata(0.0, OnDirectionChanged));

    /// <summary>Identifies the <c>DirectionInternal</c> dependency property.</summary>
    private static readonly DependencyProperty
      DirectionInternalProperty = DependencyProperty.Register(
      "DirectionInternal", typeof(Vector), typeof(LightStreakEffect), new UIPropertyMetadata(new Vector(.5, 1.0), PixelShaderConstantCallback(3)));

    /// <summary>Identifies the <c>Height</c> dependency property.</summary>
    private static readonly DependencyProperty
      HeightProperty = DependencyProperty.Register(
      "Height", typeof(double), typeof(LightStreakEffect), new UIPropertyMetadata(60.0, PixelShaderConstantCallback(5)));

    /// <summary>Identifies the <see cref="Input"/> dependency property.</summary>
    public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(LightStreakEffect), 0);

    /// <summary>Identifies the <see cref="Scale"/> dependency property.</summary>
    public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
      "Scale", typeof(double), typeof(LightStreakEffect), new UIPropertyMetadata(.5, PixelShaderConstantCallback(1)));

    /// <summary>Identifies the <c>Width</c> dependency property.</summary>
    private static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
      "Width", typeof(double), typeof(LightStreakEffect), new UIPropertyMetadata(80.0, PixelShaderConstantCallback(4)));

    /// <summary>Initializes a new instance of the <see cref="LightStreakEffect"/> class.</summary>
    public LightStreakEffect()
      : base("LightStreak.ps")
    {
      // Callbacks fire only on change, so these calls send every register default at construction.
      // Their order is free, since each call targets its own register.
      UpdateShaderValue(AttenuationProperty);
      UpdateShaderValue(BrightThresholdProperty);
      // DirectionInternal is sent instead of Direction. The shader therefore starts from the (.5,
      // 1.0) default, and the vector is recomputed only once Direction changes.
      UpdateShaderValue(DirectionInternalProperty);
      UpdateShaderValue(InputProperty);
      // Height and Width have private identifiers and no accessors. Their registers c5 and c4 keep
      // 60 and 80 unless this class sets them.
      UpdateShaderValue(HeightProperty);
      UpdateShaderValue(ScaleProperty);
      UpdateShaderValue(WidthProperty);
    }

    /// <summary>Gets or sets the <c>Attenuation</c> shader effect property.</summary>
    [PropertyEntry(DisplayNameKey = "LightStreak_AttenuationDisplayName", TemplateKey = "0To1PercentTemplate")]
    public double Attenuation { get { return (double)GetValue(AttenuationProperty); } set { SetValue(AttenuationProperty, value); } }

    /// <summary>Gets or sets the <c>BrightThreshold</c> shader effect property.</summary>
    [PropertyEntry(DisplayNameKey = "LightStreak_BrightThresholdDisplayName", TemplateKey = "0To1DoubleTemplate")]
    public double BrightThreshold { get { return (double)GetValue(BrightThresholdProperty); } set { SetValue(BrightThresholdProperty, value); } }

    /// <summary>Gets or sets the <c>Direction</c> shader effect property.</summary>
    [PropertyEntry(DisplayNameKey = "LightStreak_DirectionDisplayName", TemplateKey = "AngleTemplate")]
    public double Direction { get { return (double)GetValue(DirectionProperty); } set { SetValue(DirectionProperty, value); } }

    /// <summary>Gets or sets the <c>Input</c> shader effect property.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Brush Input { get { return (Brush)GetValue(InputProperty); } set { SetValue(InputProperty, value); } }

    /// <summary>Gets or sets the <c>Scale</c> shader effect property.</summary>
    [PropertyEntry(DisplayNameKey = "LightStreak_ScaleDisplayName", TemplateKey = "0To1DoubleTemplate")]
    public double Scale { get { return (double)GetValue(ScaleProperty); } set { SetValue(ScaleProperty, value); } }

    /// <summary>Handles changes to the <see cref="Direction"/> dependency property.</summary>
    /// <param name="o">The <see cref="LightStreakEffect"/> instance that changed.</param>
    /// <param name="e">Event arguments.</param>
    private static void OnDirectionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      double newValue = (double)e.NewValue;
      // Converts the angle in degrees to a unit vector. Because sin(a - 180°) equals -sin(a), y is
      // the negated sine, so positive angles point up where y grows downward. For example, 30°
      // gives (0.866, -0.5) and 90° gives (0, -1).
      Vector v = new Vector(Math.Cos(newValue * Math.PI / 180.0), Math.Sin((newValue - 180.0) * Math.PI / 180.0));
      // Only DirectionInternal has a shader register (c3). Direction itself is never sent, so
      // every direction change has to pass through here.
      o.SetValue(DirectionInternalProperty, v);
    }
  }
}
