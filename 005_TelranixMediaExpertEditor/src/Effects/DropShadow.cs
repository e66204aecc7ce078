/*
 * Presents a WPF DropShadowEffect as an editor effect whose own properties drive the shadow and
 * whose Padding tracks how far the shadow reaches past the element. The constructor builds the
 * DropShadowEffect and binds each of its five properties to the same-named property this class
 * adopts with AddOwner. It then computes the starting padding. Later changes to blur radius,
 * direction or depth recompute the padding through the shared change callback.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Effects
{
	public sealed class DropShadow : WpfEffect
	{
		public DropShadow()
		{
			DisplayInfo.SetDisplayName(this, Resources.DropShadowDisplayName);
			var effect = new DropShadowEffect();
			effect.Bind(DropShadowEffect.BlurRadiusProperty, this, BlurRadiusProperty);
			effect.Bind(DropShadowEffect.ColorProperty, this, ColorProperty);
			effect.Bind(DropShadowEffect.DirectionProperty, this, DirectionProperty);
			effect.Bind(DropShadowEffect.OpacityProperty, this, OpacityProperty);
			effect.Bind(DropShadowEffect.ShadowDepthProperty, this, ShadowDepthProperty);
			Effect = effect;
			// Change callbacks fire only when a value changes, so the padding for the starting
			// values has to be computed here.
			ComputePadding();
		}

		/// <summary>
		/// Starts with BlurRadius on every side, then adds the shadow offset to one horizontal and
		/// one vertical side, chosen by the sign of each component. Direction is in degrees, and a
		/// positive sine grows Top. Example: BlurRadius 10, ShadowDepth 5 and Direction 315 give x
		/// = 3.54 and y = -3.54, so Right and Bottom become 13.54 while Left and Top stay 10.
		/// </summary>
		void ComputePadding()
		{
			var padding = new Thickness(BlurRadius);
			var depth = ShadowDepth;
			var dir = Math.PI/180*Direction;
			var x = depth*Math.Cos(dir);
			if (x >= 0)
			{
				padding.Right += x;
			}
			else
			{
				padding.Left -= x;
			}
			x = depth*Math.Sin(dir);
			if (x >= 0)
			{
				padding.Top += x;
			}
			else
			{
				padding.Bottom -= x;
			}
			Padding = padding;
		}

		/// <summary>
		/// Shared by blur radius, direction and depth; colour and opacity have no callback because
		/// they don't change the shadow's extent.
		/// </summary>
		static void HandlePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var effect = (DropShadow) o;
			effect.ComputePadding();
		}

		/// <summary>
		/// The effect object is rebuilt by the constructor from this class's own properties, so it
		/// is left out of serialization.
		/// </summary>
		public override bool ShouldSerializeEffect()
		{
			return false;
		}

		public static readonly DependencyProperty BlurRadiusProperty = DropShadowEffect.BlurRadiusProperty.AddOwner(
			typeof(DropShadow),
			new FrameworkPropertyMetadata(10d, HandlePropertyChanged));

		public static readonly DependencyProperty ColorProperty = DropShadowEffect.ColorProperty.AddOwner(typeof(DropShadow));

		public static readonly DependencyProperty DirectionProperty =
			DropShadowEffect.DirectionProperty.AddOwner(typeof(DropShadow), new FrameworkPropertyMetadata(HandlePropertyChanged));

		public static readonly DependencyProperty OpacityProperty =
			DropShadowEffect.OpacityProperty.AddOwner(typeof(DropShadow), new FrameworkPropertyMetadata(0.5));

		public static readonly DependencyProperty ShadowDepthProperty = DropShadowEffect.ShadowDepthProperty.AddOwner(
			typeof(DropShadow),
			new FrameworkPropertyMetadata(HandlePropertyChanged));

		[PropertyEntry(DisplayNameKey = "DropShadow_BlurRadius_DisplayName", TemplateKey = "0To50DoubleTemplate")]
		public double BlurRadius
		{
			get { return (double) GetValue(BlurRadiusProperty); }
			set { SetValue(BlurRadiusProperty, value); }
		}

		[PropertyEntry(DisplayNameKey = "DropShadow_ColorDisplayName")]
		public Color Color
		{
			get { return (Color) GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		[PropertyEntry(DisplayNameKey = "DropShadow_DirectionDisplayName", TemplateKey = "AngleTemplate")]
		public double Direction
		{
			get { return (double) GetValue(DirectionProperty); }
			set { SetValue(DirectionProperty, value); }
		}

		[PropertyEntry(DisplayNameKey = "DropShadow_OpacityDisplayName", TemplateKey = "0To1PercentTemplate")]
		public double Opacity
		{
			get { return (double) GetValue(OpacityProperty); }
			set { SetValue(OpacityProperty, value); }
		}

		[PropertyEntry(DisplayNameKey = "DropShadow_ShadowDepthDisplayName", TemplateKey = "0To100DoubleTemplate")]
		public double ShadowDepth
		{
			get { return (double) GetValue(ShadowDepthProperty); }
			set { SetValue(ShadowDepthProperty, value); }
		}
	}
}
