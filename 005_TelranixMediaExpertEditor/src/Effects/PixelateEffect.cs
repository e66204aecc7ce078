using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// This effect pixelates a bitmap.
    /// </summary>
    public sealed class PixelateEffect : ShaderEffectBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PixelateEffect"/> class.
        /// </summary>
        public PixelateEffect()
            : base("Pixelate.ps")
        {
            // The constant callbacks fire only on change. These calls send the defaults to
            // registers c0 to c2 when the effect is built: 80 horizontal, 80 vertical and brick
            // offset 0.
            UpdateShaderValue(BrickOffsetProperty);
            UpdateShaderValue(HorizontalPixelCountsProperty);
            // The input brush is bound to sampler register s0.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(VerticalPixelCountsProperty);
        }

        /// <summary>
        /// Identifies the <see cref="BrickOffset"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty BrickOffsetProperty =
            DependencyProperty.Register("BrickOffset", typeof(double), typeof(PixelateEffect),
                                        new UIPropertyMetadata(0.0, PixelShaderConstantCallback(2)));

        /// <summary>
        /// Identifies the <see cref="HorizontalPixelCounts"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty HorizontalPixelCountsProperty =
            DependencyProperty.Register("HorizontalPixelCounts", typeof(double), typeof(PixelateEffect),
                                        new UIPropertyMetadata(80.0, PixelShaderConstantCallback(0)));

        /// <summary>
        /// Identifies the <see cref="Input"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(PixelateEffect), 0);

        /// <summary>
        /// Identifies the <see cref="VerticalPixelCounts"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty VerticalPixelCountsProperty =
            DependencyProperty.Register("VerticalPixelCounts", typeof(double), typeof(PixelateEffect),
                                        new UIPropertyMetadata(80.0, PixelShaderConstantCallback(1)));

        /// <summary>
        /// Gets or sets the brick offset.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Pixelate_BrickOffsetDisplayName", TemplateKey = "0To1DoubleTemplate")]
        public double BrickOffset
        {
            // This is register c2. No coercion is registered, so values outside the 0 to 1 editor
            // range are passed through.
            get { return (double)GetValue(BrickOffsetProperty); }
            set { SetValue(BrickOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets the horizontal pixel counts.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Pixelate_HorizontalPixelCountsDisplayName", TemplateKey = "25To500Int")]
        public double HorizontalPixelCounts
        {
            // Shader constant registers take floating-point values, not integers, so this is a
            // double. The editor template is keyed for whole numbers from 25 to 500. Nothing here
            // rounds or clamps, so a fractional value set in code reaches the shader as is.
            get { return (double)GetValue(HorizontalPixelCountsProperty); }
            set { SetValue(HorizontalPixelCountsProperty, value); }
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
        /// Gets or sets the vertical pixel counts.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Pixelate_VerticalPixelCountsDisplayName", TemplateKey = "25To500Int")]
        public double VerticalPixelCounts
        {
            // This is register c1, set independently of HorizontalPixelCounts at c0.
            get { return (double)GetValue(VerticalPixelCountsProperty); }
            set { SetValue(VerticalPixelCountsProperty, value); }
        }
    }
}
