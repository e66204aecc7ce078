/*
 * Pixel shader effect on Embossed.ps: amount and width go to shader constant registers 0 and 1,
 * and the input image is sampled bilinearly from sampler 0.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.MediaExpert.Editor.PropertySystem;

namespace Telranix.MediaExpert.Editor.Effects
{
	public sealed class EmbossedEffect : ShaderEffectBase
	{
		public EmbossedEffect() : base("Embossed.ps")
		{
			// Constant and sampler callbacks run only on change, so these calls push the defaults
			// to the shader once at construction.
			UpdateShaderValue(InputProperty);
			UpdateShaderValue(AmountProperty);
			UpdateShaderValue(WidthProperty);
		}

		public static readonly DependencyProperty AmountProperty = DependencyProperty.Register(
			"Amount",
			typeof(double),
			typeof(EmbossedEffect),
			new UIPropertyMetadata(0.5, PixelShaderConstantCallback(0)));

		public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty(
			"Input",
			typeof(EmbossedEffect),
			0,
			SamplingMode.Bilinear);

		public static readonly DependencyProperty WidthProperty = DependencyProperty.Register(
			"Width",
			typeof(double),
			typeof(EmbossedEffect),
			new UIPropertyMetadata(0.003, PixelShaderConstantCallback(1)));

		[PropertyEntry(DisplayNameKey = "Embossed_AmountDisplayName", TemplateKey = "0To1PercentTemplate")]
		public double Amount
		{
			get { return (double) GetValue(AmountProperty); }
			set { SetValue(AmountProperty, value); }
		}

		/// <summary>
		/// Left at its default, WPF samples the element the effect is applied to, so the brush is
		/// hidden from designer serialization.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Brush Input
		{
			get { return (Brush) GetValue(InputProperty); }
			set { SetValue(InputProperty, value); }
		}

		[PropertyEntry(DisplayNameKey = "Embossed_WidthDisplayName", TemplateKey = "0To0.01DoubleTemplate")]
		public double Width
		{
			get { return (double) GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}
	}
}
