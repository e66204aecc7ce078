/*
 * Declares the editor's shared property set. Each pair registers a PropertyEntry with
 * PropertyEntry.Register under owner type CommonProperties, then reads the DependencyProperty that
 * this entry exposes. Register takes a name, a value type, the owner, optional metadata, an
 * optional string key and an optional display name from the localized resources. Static fields
 * initialize in textual order, so each DependencyProperty field runs after its own entry exists.
 * Moving one above its entry would make the type initializer read a null entry and throw. Defaults
 * come from the metadata argument where one is given.
 */
using System.Windows;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
	public static class CommonProperties
	{
		/// <summary>
		/// An empty PropertyMetadata sets no default value, and for a WPF dependency property of
		/// type double that means 0.0.
		/// </summary>
		public static readonly PropertyEntry AnglePropertyEntry = PropertyEntry.Register("Angle", typeof(double), typeof(CommonProperties), new PropertyMetadata(), null, Resources.Angle);
		public static readonly DependencyProperty AngleProperty = AnglePropertyEntry.DependencyProperty;

		/// <summary>
		/// BitmapScalingMode passes null instead of metadata, as do Bold, FontStretch, FontStyle,
		/// FontWeight and Italic in TextProperties. How a null is handled is up to Register.
		/// </summary>
		public static PropertyEntry BitmapScalingModePropertyEntry = PropertyEntry.Register("BitmapScalingMode", typeof(BitmapScalingMode), typeof(CommonProperties), null, null, Resources.ImageQuality);
		public static DependencyProperty BitmapScalingModeProperty = BitmapScalingModePropertyEntry.DependencyProperty;

		/// <summary>
		/// The fifth argument is a string key, passed to Register as given: 0To1PercentTemplate
		/// here, PositiveInt for the int entries, and null for most others.
		/// </summary>
		public static readonly PropertyEntry FeatherLevelPropertyEntry = PropertyEntry.Register("FeatherLevel", typeof(double), typeof(CommonProperties), new PropertyMetadata(), "0To1PercentTemplate", Resources.Feather_FeatherLevelDisplayName);
		public static readonly DependencyProperty FeatherLevelProperty = FeatherLevelPropertyEntry.DependencyProperty;

		/// <summary>
		/// Fill and Stroke default to Brushes.Black, a frozen brush shared by every object that has
		/// not set its own value. Neither passes a display name.
		/// </summary>
		public static readonly PropertyEntry FillPropertyEntry = PropertyEntry.Register("Fill", typeof(Brush), typeof(CommonProperties), new PropertyMetadata(Brushes.Black));
		public static readonly DependencyProperty FillProperty = FillPropertyEntry.DependencyProperty;

		public static PropertyEntry GeometryPropertyEntry = PropertyEntry.Register("Geometry", typeof(Geometry), typeof(CommonProperties), new PropertyMetadata(), null, Resources.BrushPresets);
		public static DependencyProperty GeometryProperty = GeometryPropertyEntry.DependencyProperty;

		public static PropertyEntry GeometrySizePropertyEntry = PropertyEntry.Register("GeometrySize", typeof(Size), typeof(CommonProperties), new PropertyMetadata());
		public static DependencyProperty GeometrySizeProperty = GeometrySizePropertyEntry.DependencyProperty;

		/// <summary>
		/// Hardness defaults to 0.5, the only non-zero double default here besides SpacingRatio's
		/// 0.25.
		/// </summary>
		public static PropertyEntry HardnessPropertyEntry = PropertyEntry.Register("Hardness", typeof(double), typeof(CommonProperties), new PropertyMetadata(0.5), null, Resources.Hardness);
		public static DependencyProperty HardnessProperty = HardnessPropertyEntry.DependencyProperty;

		public static readonly PropertyEntry IsFlipHorizontalPropertyEntry = PropertyEntry.Register("IsFlipHorizontal", typeof(bool), typeof(CommonProperties), new PropertyMetadata());
		public static readonly DependencyProperty IsFlipHorizontalProperty = IsFlipHorizontalPropertyEntry.DependencyProperty;

		public static readonly PropertyEntry IsFlipVerticalPropertyEntry = PropertyEntry.Register("IsFlipVertical", typeof(bool), typeof(CommonProperties), new PropertyMetadata());
		public static readonly DependencyProperty IsFlipVerticalProperty = IsFlipVerticalPropertyEntry.DependencyProperty;

		public static readonly PropertyEntry IsScalingPropertyEntry = PropertyEntry.Register("IsScaling", typeof(bool), typeof(CommonProperties), new PropertyMetadata(), null, Resources.ScalingEnabled);
		public static readonly DependencyProperty IsScalingProperty = IsScalingPropertyEntry.DependencyProperty;

		/// <summary>
		/// KeepAspectRatio defaults to true. The other three bool entries, IsFlipHorizontal,
		/// IsFlipVertical and IsScaling, carry no default and so start false.
		/// </summary>
		public static readonly PropertyEntry KeepAspectRatioPropertyEntry = PropertyEntry.Register("KeepAspectRatio", typeof(bool), typeof(CommonProperties), new PropertyMetadata(true));
		public static readonly DependencyProperty KeepAspectRatioProperty = KeepAspectRatioPropertyEntry.DependencyProperty;

		/// <summary>
		/// The four int entries, OriginalPixelHeight, OriginalPixelWidth, PixelHeight and
		/// PixelWidth, all pass the PositiveInt key and no display name.
		/// </summary>
		public static readonly PropertyEntry OriginalPixelHeightPropertyEntry = PropertyEntry.Register("OriginalPixelHeight", typeof(int), typeof(CommonProperties), new PropertyMetadata(), "PositiveInt");
		public static readonly DependencyProperty OriginalPixelHeightProperty = OriginalPixelHeightPropertyEntry.DependencyProperty;

		public static readonly PropertyEntry OriginalPixelWidthPropertyEntry = PropertyEntry.Register("OriginalPixelWidth", typeof(int), typeof(CommonProperties), new PropertyMetadata(), "PositiveInt");
		public static readonly DependencyProperty OriginalPixelWidthProperty = OriginalPixelWidthPropertyEntry.DependencyProperty;

		public static readonly PropertyEntry SelectionModePropertyEntry = PropertyEntry.Register("SelectionMode", typeof(SelectionMode), typeof(CommonProperties), new PropertyMetadata(SelectionMode.Add), null, Resources.SelectionModeDisplayName);
		public static readonly DependencyProperty SelectionModeProperty = SelectionModePropertyEntry.DependencyProperty;

		/// <summary>
		/// Size and GeometrySize are both typed Size with no default, which for the struct is a
		/// width and height of 0.
		/// </summary>
		public static readonly PropertyEntry SizePropertyEntry = PropertyEntry.Register("Size", typeof(Size), typeof(CommonProperties), new PropertyMetadata());
		public static readonly DependencyProperty SizeProperty = SizePropertyEntry.DependencyProperty;

		public static readonly PropertyEntry SpacingRatioPropertyEntry = PropertyEntry.Register("SpacingRatio", typeof(double), typeof(CommonProperties), new PropertyMetadata(0.25), null, Resources.SpacingRatioDisplayName);
		public static readonly DependencyProperty SpacingRatioProperty = SpacingRatioPropertyEntry.DependencyProperty;

		public static readonly PropertyEntry StrokePropertyEntry = PropertyEntry.Register("Stroke", typeof(Brush), typeof(CommonProperties), new PropertyMetadata(Brushes.Black));
		public static readonly DependencyProperty StrokeProperty = StrokePropertyEntry.DependencyProperty;

		/// <summary>
		/// StrokeThickness reuses the BorderSize display name, which TextStrokeThickness in
		/// TextProperties also uses.
		/// </summary>
		public static readonly PropertyEntry StrokeThicknessPropertyEntry = PropertyEntry.Register("StrokeThickness", typeof(double), typeof(CommonProperties), new PropertyMetadata(), null, Resources.BorderSize);
		public static readonly DependencyProperty StrokeThicknessProperty = StrokeThicknessPropertyEntry.DependencyProperty;

		public static readonly PropertyEntry PixelHeightPropertyEntry = PropertyEntry.Register("PixelHeight", typeof(int), typeof(CommonProperties), new PropertyMetadata(), "PositiveInt");
		public static readonly DependencyProperty PixelHeightProperty = PixelHeightPropertyEntry.DependencyProperty;

		public static readonly PropertyEntry PixelWidthPropertyEntry = PropertyEntry.Register("PixelWidth", typeof(int), typeof(CommonProperties), new PropertyMetadata(), "PositiveInt");
		public static readonly DependencyProperty PixelWidthWidthProperty = PixelWidthPropertyEntry.DependencyProperty;
	}
}
