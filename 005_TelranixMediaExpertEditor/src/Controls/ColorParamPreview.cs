/*
 * Paints a horizontal gradient that shows how a colour changes as one channel, chosen by
 * PreviewedValue, runs from 0 to 1. The other channels are held at Param1 to Param3. A change of
 * mode picks a three-argument or four-argument colour function and redraws, and a change of any
 * parameter redraws with the same function. The control ignores hit testing and serves only as a
 * display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Telranix.MediaExpert.Editor.Controls
{
    public sealed class ColorParamPreview : Border
    {
        #region Fields
        public static readonly DependencyProperty PreviewedValueProperty = DependencyProperty.Register("PreviewedValue",
            typeof(PreviewedValue), typeof(ColorParamPreview),
            new UIPropertyMetadata(OnPreviewedValueChanged));
        public static readonly DependencyProperty Param1Property = DependencyProperty.Register("Param1",
            typeof(float), typeof(ColorParamPreview), new UIPropertyMetadata(OnParamChanged));
        public static readonly DependencyProperty Param2Property = DependencyProperty.Register("Param2",
            typeof(float), typeof(ColorParamPreview), new UIPropertyMetadata(OnParamChanged));
        public static readonly DependencyProperty Param3Property = DependencyProperty.Register("Param3",
            typeof(float), typeof(ColorParamPreview), new UIPropertyMetadata(OnParamChanged));
        private readonly LinearGradientBrush _brush;
        /// <summary>
        /// For any mode, at most one of these two is non-null, because the two switches below share
        /// no case.
        /// </summary>
        private Func<float, float, float, ScRgbColor> _colorFunc3;
        private Func<float, float, float, float, ScRgbColor> _colorFunc4;
        #endregion Fields
        #region Constructors
        public ColorParamPreview()
        {
            Background = _brush = new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(1, 0) };
            // Clicks pass through to whatever lies underneath.
            IsHitTestVisible = false;
            // Picks the functions for the starting PreviewedValue here, because the change
            // callback does not run for a property's default value.
            UpdateColorFunc();
        }
        #endregion Constructors
        #region Methods
        /// <summary>
        /// The returned function takes the varying channel first, then the fixed channels in the
        /// order Param1, Param2. Example: for HlsL the call is (l, h, s), so Param1 is hue and
        /// Param2 is saturation.
        /// </summary>
        private static Func<float, float, float, ScRgbColor> GetColorFunc3(PreviewedValue mode)
        {
            switch (mode)
            {
                case PreviewedValue.HlsH:
                    return (h, l, s) => new HlsColor { Alpha = 1.0f, Hue = h, Lightness = l, Saturation = s }.ToScRgbColor();
                case PreviewedValue.HlsL:
                    return (l, h, s) => new HlsColor { Alpha = 1.0f, Hue = h, Lightness = l, Saturation = s }.ToScRgbColor();
                case PreviewedValue.HlsS:
                    return (s, h, l) => new HlsColor { Alpha = 1.0f, Hue = h, Lightness = l, Saturation = s }.ToScRgbColor();
                case PreviewedValue.HsbB:
                    return (b, h, s) => new HsbColor { Alpha = 1.0f, Brightness = b, Hue = h, Saturation = s }.ToScRgbColor();
                case PreviewedValue.HsbH:
                    return (h, s, b) => new HsbColor { Alpha = 1.0f, Brightness = b, Hue = h, Saturation = s }.ToScRgbColor();
                case PreviewedValue.HsbS:
                    return (s, h, b) => new HsbColor { Alpha = 1.0f, Brightness = b, Hue = h, Saturation = s }.ToScRgbColor();
                case PreviewedValue.ScB:
                    return (b, r, g) => new ScRgbColor { A = 1.0f, B = b, G = g, R = r };
                case PreviewedValue.ScG:
                    return (g, r, b) => new ScRgbColor { A = 1.0f, B = b, G = g, R = r };
                case PreviewedValue.ScR:
                    return (r, g, b) => new ScRgbColor { A = 1.0f, B = b, G = g, R = r };
                default:
                    // Modes handled by GetColorFunc4, and any other value, give null.
                    return null;
            }
        }
        /// <summary>
        /// Four-argument version for CMYK and alpha, with the varying channel first and Param1 to
        /// Param3 after it. For Cyan, Param1 to Param3 are magenta, yellow and black. For Black
        /// they are cyan, magenta and yellow.
        /// </summary>
        private static Func<float, float, float, float, ScRgbColor> GetColorFunc4(PreviewedValue mode)
        {
            switch (mode)
            {
                case PreviewedValue.Black:
                    return (k, c, m, y) => new CmykColor { Alpha = 1.0f, Black = k, Cyan = c, Magenta = m, Yellow = y }.ToScRgbColor();
                case PreviewedValue.Cyan:
                    return (c, m, y, k) => new CmykColor { Alpha = 1.0f, Black = k, Cyan = c, Magenta = m, Yellow = y }.ToScRgbColor();
                case PreviewedValue.Magenta:
                    return (m, c, y, k) => new CmykColor { Alpha = 1.0f, Black = k, Cyan = c, Magenta = m, Yellow = y }.ToScRgbColor();
                case PreviewedValue.Yellow:
                    return (y, c, m, k) => new CmykColor { Alpha = 1.0f, Black = k, Cyan = c, Magenta = m, Yellow = y }.ToScRgbColor();
                case PreviewedValue.ScA:
                    return (a, r, g, b) => new ScRgbColor { A = a, B = b, G = g, R = r };
                default:
                    return null;
            }
        }
        private static void OnParamChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var value = (float)e.NewValue;
            // A value outside 0..1 is stored but causes no redraw, so the gradient keeps its
            // previous stops until another change.
            if (value < 0.0f || value > 1.0f)
                return;
            var cpp = (ColorParamPreview)o;
            cpp.RecalculateBrush();
        }
        private void RecalculateBrush()
        {
            // With no function for the current mode, the brush keeps whatever stops it already
            // had.
            if (_colorFunc3 == null && _colorFunc4 == null)
            {
                return;
            }
            var stops = new GradientStopCollection(7);
            var param1 = Param1;
            var param2 = Param2;
            float barx;
            if (_colorFunc3 != null)
            {
                // Samples the colour at offsets 0, 1/6, 2/6 and so on up to 1, and each sample
                // becomes a gradient stop at that offset. Param3 is read only for four-argument
                // modes.
                for (barx = 0.0f; barx <= 1.0f; barx += 1 / 6.0f)
                {
                    var clr = _colorFunc3(barx, param1, param2);
                    stops.Add(new GradientStop(clr.ToRgbColor().ToColor(), barx));
                }
            } else
            {
                var param3 = Param3;
                for (barx = 0.0f; barx <= 1.0f; barx += 1 / 6.0f)
                {
                    var clr = _colorFunc4(barx, param1, param2, param3);
                    stops.Add(new GradientStop(clr.ToRgbColor().ToColor(), barx));
                }
            }
            // Assigning a fresh collection replaces the whole gradient in one step.
            _brush.GradientStops = stops;
        }
        private void UpdateColorFunc()
        {
            // Both functions are reassigned, so switching from a four-argument mode to a
            // three-argument one drops the old function.
            var mode = PreviewedValue;
            _colorFunc3 = GetColorFunc3(mode);
            _colorFunc4 = GetColorFunc4(mode);
            RecalculateBrush();
        }
        #endregion Methods
        #region Properties
        public PreviewedValue PreviewedValue
        {
            get { return (PreviewedValue)GetValue(PreviewedValueProperty); }
            set { SetValue(PreviewedValueProperty, value); }
        }
        private static void OnPreviewedValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var cpp = (ColorParamPreview)o;
            cpp.UpdateColorFunc();
        }
        public float Param1
        {
            get { return (float)GetValue(Param1Property); }
            set { SetValue(Param1Property, value); }
        }
        public float Param2
        {
            get { return (float)GetValue(Param2Property); }
            set { SetValue(Param2Property, value); }
        }
        public float Param3
        {
            get { return (float)GetValue(Param3Property); }
            set { SetValue(Param3Property, value); }
        }
        #endregion Properties
    }
}
