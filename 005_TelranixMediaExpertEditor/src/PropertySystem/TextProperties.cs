/*
 * Declares the text-related editor properties in the same entry-then-DependencyProperty pairs as
 * CommonProperties, under owner type TextProperties, and lists the installed font families. Each
 * DependencyProperty field must stay below its entry, because static fields initialize in textual
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
	public static class TextProperties
	{
		#region Properties

		/// <summary>
		/// Alignment defaults to Left and VerticalTextAlignment to Top.
		/// </summary>
		public static PropertyEntry AlignmentPropertyEntry = PropertyEntry.Register("Alignment", typeof(TextAlignment), typeof(TextProperties), new PropertyMetadata(TextAlignment.Left));
		public static DependencyProperty AlignmentProperty = AlignmentPropertyEntry.DependencyProperty;

		public static PropertyEntry BoldPropertyEntry = PropertyEntry.Register("Bold", typeof(bool), typeof(TextProperties), null, null, Resources.Bold);
		public static DependencyProperty BoldProperty = BoldPropertyEntry.DependencyProperty;

		/// <summary>
		/// A single Arial FontFamily is created in the type initializer and shared as the default
		/// by every object that leaves FontFamily unset.
		/// </summary>
		public static PropertyEntry FontFamilyPropertyEntry = PropertyEntry.Register("FontFamily", typeof(FontFamily), typeof(TextProperties), new PropertyMetadata(new FontFamily("Arial")), null, Resources.Font);
		public static DependencyProperty FontFamilyProperty = FontFamilyPropertyEntry.DependencyProperty;

		/// <summary>
		/// FontSize defaults to 48.0. The D suffix makes the literal a double to match the
		/// registered type, because an int default would not match a double property.
		/// </summary>
		public static PropertyEntry FontSizePropertyEntry = PropertyEntry.Register("FontSize", typeof(double), typeof(TextProperties), new PropertyMetadata(48.0D), null, "");
		public static DependencyProperty FontSizeProperty = FontSizePropertyEntry.DependencyProperty;

		public static PropertyEntry FontStretchPropertyEntry = PropertyEntry.Register("FontStretch", typeof(FontStretch), typeof(TextProperties), null, null, Resources.FontStretch);
		public static DependencyProperty FontStretchProperty = FontStretchPropertyEntry.DependencyProperty;

		public static PropertyEntry FontStylePropertyEntry = PropertyEntry.Register("FontStyle", typeof(FontStyle), typeof(TextProperties), null, null, Resources.FontStyle);
		public static DependencyProperty FontStyleProperty = FontStylePropertyEntry.DependencyProperty;

		public static PropertyEntry FontWeightPropertyEntry = PropertyEntry.Register("FontWeight", typeof(FontWeight), typeof(TextProperties), null, null, Resources.FontWeight);
		public static DependencyProperty FontWeightProperty = FontWeightPropertyEntry.DependencyProperty;

		public static PropertyEntry ItalicPropertyEntry = PropertyEntry.Register("Italic", typeof(bool), typeof(TextProperties), null, null, Resources.Italic);
		public static DependencyProperty ItalicProperty = ItalicPropertyEntry.DependencyProperty;

		/// <summary>
		/// Text defaults to an empty string rather than null, so readers of an unset value get a
		/// string.
		/// </summary>
		public static PropertyEntry TextPropertyEntry = PropertyEntry.Register("Text", typeof(string), typeof(TextProperties), new PropertyMetadata(string.Empty), null, Resources.Text);
		public static DependencyProperty TextProperty = TextPropertyEntry.DependencyProperty;

		public static readonly PropertyEntry TextStrokeThicknessPropertyEntry = PropertyEntry.Register("TextStrokeThickness", typeof(double), typeof(TextProperties), new PropertyMetadata(), null, Resources.BorderSize);
		public static readonly DependencyProperty TextStrokeThicknessProperty = TextStrokeThicknessPropertyEntry.DependencyProperty;

		public static PropertyEntry VerticalTextAlignmentPropertyEntry = PropertyEntry.Register("VerticalTextAlignment", typeof(VerticalAlignment), typeof(TextProperties), new PropertyMetadata(VerticalAlignment.Top));
		public static DependencyProperty VerticalTextAlignmentProperty = VerticalTextAlignmentPropertyEntry.DependencyProperty;

		#endregion

		public static IEnumerable<FontFamily> FontFamilies
		{
			get
			{
				// Families whose name contains ExtraGlyphlets are left out, and the rest are
				// sorted by name using the current culture's string comparison. The query is
				// deferred, so it reruns on each enumeration.
				return Fonts.SystemFontFamilies.Where(f => !f.ToString().Contains("ExtraGlyphlets")).OrderBy(f => f.ToString());
			}
		}
	}
}
