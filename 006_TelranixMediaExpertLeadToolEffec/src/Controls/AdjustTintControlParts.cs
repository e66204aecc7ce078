/*
 * Small supporting types for the tint adjustment controls and the effect editor popup. They are a
 * converter that shows doubles as truncated integers, a ContentControl carrying a border color and
 * a corner radius for preset items, an attached property for the popup height, and static
 * accessors for the preset bar's strings. The types share no state; each one stands alone.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telranix.MediaExpert.LeadToolEffects.Properties;

// The parts that AdjustTintControl (ImageAdjustTintWindow.xaml) names, in their plainest form.
namespace Telranix.MediaExpert.LeadToolEffects.Controls
{
    /// <summary>Shows a double as a whole number (truncated) and reads it back as a double.</summary>
    public sealed class DoubleToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? 0 : (int)System.Convert.ToDouble(value, culture);
        }

        /// <summary>
        /// Returns a double so that a double source property gets the right type back; null gives
        /// 0.0, and text such as "12" parses through the culture.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? 0.0 : System.Convert.ToDouble(value, culture);
        }
    }

    /// <summary>One preset in the preset list: its content inside a rounded border.</summary>
    public class PresetCard : ContentControl
    {
        /// <summary>
        /// Defaults to Transparent, so no border color shows until one is set.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty =
            DependencyProperty.Register("BorderColor", typeof(Color), typeof(PresetCard), new UIPropertyMetadata(Colors.Transparent));

        /// <summary>
        /// Defaults to 0.0, which gives square corners.
        /// </summary>
        public static readonly DependencyProperty ItemCornerRadiusProperty =
            DependencyProperty.Register("ItemCornerRadius", typeof(double), typeof(PresetCard), new UIPropertyMetadata(0.0));

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double ItemCornerRadius
        {
            get { return (double)GetValue(ItemCornerRadiusProperty); }
            set { SetValue(ItemCornerRadiusProperty, value); }
        }
    }
}

namespace Telranix.MediaExpert.Editor.Desktop.PaintTools.Editors.EditorExtensions
{
    /// <summary>The height of the popup window that hosts an effect's editor.</summary>
    public static class EditorExtension
    {
        /// <summary>
        /// The default is NaN, so the value stays NaN on any object where it was never set; callers
        /// must test with double.IsNaN, because NaN never compares equal to itself.
        /// </summary>
        public static readonly DependencyProperty PopWndHeightProperty =
            DependencyProperty.RegisterAttached("PopWndHeight", typeof(double), typeof(EditorExtension), new UIPropertyMetadata(double.NaN));

        /// <summary>
        /// The cast unboxes the stored double; obj must not be null.
        /// </summary>
        public static double GetPopWndHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(PopWndHeightProperty);
        }

        public static void SetPopWndHeight(DependencyObject obj, double value)
        {
            obj.SetValue(PopWndHeightProperty, value);
        }
    }
}

namespace Telranix.MediaExpert.LeadToolEffects
{
    /// <summary>The strings of the preset bar, from Properties.Resources.</summary>
    public static class LeadToolEffectsResources
    {
        /// <summary>
        /// Each property looks its key up again on every read, using Resources.Culture; a key
        /// absent from the resources makes GetString return null.
        /// </summary>
        public static string Preset { get { return Resources.ResourceManager.GetString("Preset", Resources.Culture); } }
        public static string Load { get { return Resources.ResourceManager.GetString("Load", Resources.Culture); } }
        public static string Save { get { return Resources.ResourceManager.GetString("Save", Resources.Culture); } }
        public static string LoadSettingsTooltip { get { return Resources.ResourceManager.GetString("LoadSettingsTooltip", Resources.Culture); } }
        public static string SaveSettingsTooltip { get { return Resources.ResourceManager.GetString("SaveSettingsTooltip", Resources.Culture); } }
    }
}
