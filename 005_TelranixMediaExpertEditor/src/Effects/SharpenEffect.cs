using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// This effect focuses a bitmap by applying a weighted difference of a pixel and its surrounding pixels.
    /// </summary>
    public sealed class SharpenEffect : ShaderEffectBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SharpenEffect"/> class.
        /// </summary>
        public SharpenEffect()
            : base("Sharpen.ps")
        {
            // The constant callbacks fire only on change. These calls send the defaults to the
            // shader: amount 1.0 in c0 and size 800 by 600 in c1. The input brush goes to sampler
            // s0.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(AmountProperty);
            UpdateShaderValue(SizeProperty);
        }

        /* Dependency Properties */
        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Amount"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty AmountProperty =
            DependencyProperty.Register("Amount", typeof(double), typeof(SharpenEffect),
                                        new UIPropertyMetadata(1.0, PixelShaderConstantCallback(0)));

        /// <summary>
        /// Identifies the <see cref="Input"/> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(SharpenEffect), 0);

        /// <summary>
        /// Identifies the <see cref="Size"/> dependency property. This field is read-only.
        /// </summary>
        internal static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(Size), typeof(SharpenEffect),
                                        new UIPropertyMetadata(new Size(800.0, 600.0), PixelShaderConstantCallback(1)));

        #endregion

        /* Properties */
        #region Properties

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Sharpen_AmountDisplayName", TemplateKey = "0To2DoubleTemplate")]
        public double Amount
        {
            // No coercion is registered; 0 to 2 is only the editor range.
            get { return (double)GetValue(AmountProperty); }
            set { SetValue(AmountProperty, value); }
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
        /// Unlike Amount, this is internal and has no PropertyEntry. Sharpen sets it from
        /// OnSizeChanged. It reaches register c1 as width and height, which stay at 800 and 600
        /// until the first size change.
        /// </summary>
        internal Size Size
        {
            get { return (Size)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        #endregion
    }
}
