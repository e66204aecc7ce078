/*
 * Pixel shader effect on Invert.ps whose only input is the image bound to sampler register 0; the
 * constructor pushes that sampler once because callbacks fire only on change.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Telranix.MediaExpert.Editor.Effects
{
	public sealed class InvertColorEffect : ShaderEffectBase
	{
		public InvertColorEffect() : base("Invert.ps")
		{
			UpdateShaderValue(InputProperty);
		}

		public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty(
			"Input",
			typeof(InvertColorEffect),
			0);

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Brush Input
		{
			get { return (Brush) GetValue(InputProperty); }
			set { SetValue(InputProperty, value); }
		}
	}
}
