/*
 * A lookless control whose appearance comes from the style found through its default style key.
 * The class only declares properties for that style to bind. Color starts black and binds two-way
 * by default, so edits made inside the template flow back to the bound source. IsAlphaEnabled and
 * the two visibility flags default to true and have no change callbacks, so the class itself does
 * nothing with them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Telranix.MediaExpert.Editor.Controls
{
    public sealed class ColorPicker : Control
    {
        #region Fields
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color),
            typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsAlphaEnabledProperty = DependencyProperty.Register("IsAlphaEnabled",
            typeof(bool), typeof(ColorPicker), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsColorBrightnessSelectorVisibleProperty = DependencyProperty.Register("IsColorBrightnessSelectorVisible",
            typeof(bool), typeof(ColorPicker), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsRainbowRectSelectorVisibleProperty = DependencyProperty.Register("IsRainbowRectSelectorVisible",typeof(bool), typeof(ColorPicker), new UIPropertyMetadata(true));
        #endregion Fields
        #region Constructors
        static ColorPicker()
        {
            // Points WPF at the style keyed by this type instead of one inherited from Control.
            // The control gets a template only if such a style exists among the theme resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }
        #endregion Constructors
        #region Properties
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        public bool IsAlphaEnabled
        {
            get { return (bool)GetValue(IsAlphaEnabledProperty); }
            set { SetValue(IsAlphaEnabledProperty, value); }
        }
        public bool IsColorBrightnessSelectorVisible
        {
            get { return (bool)GetValue(IsColorBrightnessSelectorVisibleProperty); }
            set { SetValue(IsColorBrightnessSelectorVisibleProperty, value); }
        }
        public bool IsRainbowRectSelectorVisible
        {
            get { return (bool)GetValue(IsRainbowRectSelectorVisibleProperty); }
            set { SetValue(IsRainbowRectSelectorVisibleProperty, value); }
        }
        #endregion Properties
    }
}
