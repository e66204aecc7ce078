using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// This effect swirls a bitmap.
    /// </summary>
    public sealed class SwirlEffect : ShaderEffectBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwirlEffect"/> class.
        /// </summary>
        public SwirlEffect()
            : base("Swirl.ps")
        {
            // The constant callbacks fire only on change, so these calls push the defaults to the
            // shader. The registers are Center c0, Strength c1, AspectRatio c2, InnerRadius c3 and
            // OuterRadius c4, with Input on sampler s0. The register numbers must match Swirl.ps.
            UpdateShaderValue(AspectRatioProperty);
            UpdateShaderValue(CenterProperty);
            UpdateShaderValue(InnerRadiusProperty);
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(OuterRadiusProperty);
            UpdateShaderValue(StrengthProperty);
        }

        /// <summary>
        /// Identifies the <see cref="AspectRatio"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty AspectRatioProperty =
            DependencyProperty.Register("AspectRatio", typeof(double), typeof(SwirlEffect),
                                        new UIPropertyMetadata(1.5, PixelShaderConstantCallback(2)));

        /// <summary>
        /// Identifies the <see cref="Center"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center", typeof(Point), typeof(SwirlEffect),
                                        new UIPropertyMetadata(new Point(0.5, 0.5), PixelShaderConstantCallback(0)));

        /// <summary>
        /// Identifies the <see cref="Input"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(SwirlEffect), 0);

        /// <summary>
        /// Identifies the <see cref="InnerRadius"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty InnerRadiusProperty =
            DependencyProperty.Register("InnerRadius", typeof(double), typeof(SwirlEffect),
                                        new UIPropertyMetadata(PixelShaderConstantCallback(3)));

        /// <summary>
        /// Identifies the <see cref="OuterRadius"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty OuterRadiusProperty =
            DependencyProperty.Register("OuterRadius", typeof(double), typeof(SwirlEffect),
                                        new UIPropertyMetadata(1.0, PixelShaderConstantCallback(4)));

        /// <summary>
        /// Identifies the <see cref="Strength"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty StrengthProperty =
            DependencyProperty.Register("Strength", typeof(double), typeof(SwirlEffect),
                                        new UIPropertyMetadata(25.0, PixelShaderConstantCallback(1)));

        /// <summary>
        /// Gets or sets the aspect ratio.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Swirl_AspectRatioDisplayName", TemplateKey = "0To2DoubleTemplate")]
        public double AspectRatio
        {
            // This is register c2 with a default of 1.5. It has no coercion beyond the 0 to 2
            // editor template.
            get { return (double)GetValue(AspectRatioProperty); }
            set { SetValue(AspectRatioProperty, value); }
        }

        /// <summary>
        /// Gets or sets the center.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Swirl_CenterDisplayName")]
        public Point Center
        {
            // Swirl sets this on left click and drag, using GetRelativeCenterPoint. The default
            // (0.5, 0.5) is the middle of the input.
            get { return (Point)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the input.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Gets or sets the inner radius.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Swirl_InnerRadiusDisplayName")]
        public double InnerRadius
        {
            // This property is registered without a default value, so it starts at 0.0, the
            // default for double. The default pair is therefore inner 0.0 and outer 1.0.
            get { return (double)GetValue(InnerRadiusProperty); }
            set { SetValue(InnerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the outer radius.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Swirl_OuterRadiusDisplayName")]
        public double OuterRadius
        {
            // Nothing keeps OuterRadius above InnerRadius; both are set independently and carry no
            // editor template key.
            get { return (double)GetValue(OuterRadiusProperty); }
            set { SetValue(OuterRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the strength.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Swirl_StrengthDisplayName", TemplateKey = "-500To500DoubleTemplate")]
        public double Strength
        {
            // The default strength of 25 lies inside the -500 to 500 editor range. Nothing here
            // clamps values outside it, and negative values pass through to the shader.
            get { return (double)GetValue(StrengthProperty); }
            set { SetValue(StrengthProperty, value); }
        }
    }
}
