using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// This effect pinches a bitmap.
    /// </summary>
    public sealed class PinchEffect : ShaderEffectBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PinchEffect"/> class.
        /// </summary>
        public PinchEffect()
            : base("Pinch.ps")
        {
            // WPF calls PixelShaderConstantCallback only when a value changes. These calls push
            // each default into its shader register: aspect 1.5, centre (0.5, 0.5), radius 0.25
            // and strength 1.0. Without them the shader would not get the defaults until the first
            // edit.
            UpdateShaderValue(AspectRatioProperty);
            UpdateShaderValue(CenterProperty);
            // Input uses sampler register s0. The numbers given to PixelShaderConstantCallback are
            // constant registers c0 to c3 and must match the layout in Pinch.ps.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(RadiusProperty);
            UpdateShaderValue(StrengthProperty);
        }

        /// <summary>
        /// Identifies the <see cref="AspectRatio"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty AspectRatioProperty =
            DependencyProperty.Register("AspectRatio", typeof(double), typeof(PinchEffect),
                                        new UIPropertyMetadata(1.5, PixelShaderConstantCallback(3)));

        /// <summary>
        /// Identifies the <see cref="Center"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty CenterProperty =
            DependencyProperty.Register("Center", typeof(Point), typeof(PinchEffect),
                                        new UIPropertyMetadata(new Point(0.5, 0.5), PixelShaderConstantCallback(0)));

        /// <summary>
        /// Identifies the <see cref="Input"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(PinchEffect), 0);

        /// <summary>
        /// Identifies the <see cref="Radius"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(PinchEffect),
                                        new UIPropertyMetadata(0.25, PixelShaderConstantCallback(1)));

        /// <summary>
        /// Identifies the <see cref="Strength"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty StrengthProperty =
            DependencyProperty.Register("Strength", typeof(double), typeof(PinchEffect),
                                        new UIPropertyMetadata(1.0, PixelShaderConstantCallback(2)));

        /// <summary>
        /// Gets or sets the aspect ratio.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Pinch_AspectRatioDisplayName", TemplateKey = "0To2DoubleTemplate")]
        public double AspectRatio
        {
            // This is register c3. No coercion or validation is registered, so values outside the
            // 0 to 2 editor range reach the shader unchanged.
            get { return (double)GetValue(AspectRatioProperty); }
            set { SetValue(AspectRatioProperty, value); }
        }

        /// <summary>
        /// Gets or sets the center.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Pinch_CenterDisplayName")]
        public Point Center
        {
            // Register c0 receives the point as two floats. The default (0.5, 0.5) is the middle
            // of the image in texture coordinates, which run from 0 to 1.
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
        /// Gets or sets the radius.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Pinch_RadiusDisplayName", TemplateKey = "0To1DoubleTemplate")]
        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets the strength.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Pinch_StrengthDisplayName", TemplateKey = "-5To5DoubleTemplate")]
        public double Strength
        {
            // This is register c2. The -5 to 5 range lives only in the editor template, and values
            // outside it pass through as they are.
            get { return (double)GetValue(StrengthProperty); }
            set { SetValue(StrengthProperty, value); }
        }
    }
}
