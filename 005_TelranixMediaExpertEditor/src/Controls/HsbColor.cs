/*
 * Converts between scRGB and two cylindrical color models, HSB and HLS, with hue measured in turns
 * from 0 to 1 rather than in degrees. Both conversions back to RGB find the pure color for the hue
 * at a given chroma, then add the same amount m to each channel. HLS only converts one way, to
 * scRGB.
 */
using System;

namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// A color as hue, saturation and brightness (value), every channel from 0 to 1.
    /// </summary>
    public struct HsbColor
    {
        public HsbColor(ScRgbColor color)
            : this()
        {
            var max = Math.Max(color.R, Math.Max(color.G, color.B));
            var c = max - Math.Min(color.R, Math.Min(color.G, color.B));
            float h = 0;
            if (c > 0)
                h = max == color.R ? (color.G - color.B) / c : max == color.G ? 2 + (color.B - color.R) / c : 4 + (color.R - color.G) / c;
            Alpha = color.A;
            Hue = (h < 0 ? h + 6 : h) / 6f;
            Saturation = max > 0 ? c / max : 0;
            Brightness = max;
        }

        public float Alpha { get; set; }

        public float Hue { get; set; }

        public float Saturation { get; set; }

        public float Brightness { get; set; }

        public ScRgbColor ToScRgbColor()
        {
            // c is the chroma, and m lifts every channel so the largest one equals Brightness.
            var c = Brightness * Saturation;
            var m = Brightness - c;
            float r, g, b;
            HueToRgb(Hue, c, out r, out g, out b);
            return new ScRgbColor { A = Alpha, R = r + m, G = g + m, B = b + m };
        }

        /// <summary>
        /// The pure color of the hue at chroma c (the sextant formula shared by HSB and HLS).
        /// </summary>
        internal static void HueToRgb(float hue, float c, out float r, out float g, out float b)
        {
            // Wraps the hue into [0,1), so 1.25 and -0.75 both act as 0.25, then scales it to
            // 0..6. x is the middle channel, which falls to zero at each sextant border.
            var h = (hue - (float)Math.Floor(hue)) * 6f;
            var x = c * (1 - Math.Abs(h % 2 - 1));
            r = g = b = 0;
            switch ((int)h)
            {
                case 0: r = c; g = x; break;
                case 1: r = x; g = c; break;
                case 2: g = c; b = x; break;
                case 3: g = x; b = c; break;
                case 4: r = x; b = c; break;
                // Sextant 5 lands here.
                default: r = c; b = x; break;
            }
        }
    }

    /// <summary>
    /// A color as hue, lightness and saturation, every channel from 0 to 1.
    /// </summary>
    public struct HlsColor
    {
        public float Alpha { get; set; }

        public float Hue { get; set; }

        public float Lightness { get; set; }

        public float Saturation { get; set; }

        public ScRgbColor ToScRgbColor()
        {
            var c = (1 - Math.Abs(2 * Lightness - 1)) * Saturation;
            var m = Lightness - c / 2;
            float r, g, b;
            HsbColor.HueToRgb(Hue, c, out r, out g, out b);
            return new ScRgbColor { A = Alpha, R = r + m, G = g + m, B = b + m };
        }
    }
}
