namespace Telranix.MediaExpert.Editor.Helpers
{
    using System;
    using System.Linq;
    using System.Windows.Media;

    /// <summary>
    /// Helper class for interpolating between colors in a gradient.
    /// </summary>
    public static class ColorInterpolationHelper
    {
        #region Public Methods

        /// <summary>
        /// Finds the interpolated color of the specified gradient at the specified offset.
        /// </summary>
        /// <param name="gradient">The gradient.</param>
        /// <param name="offset">The offset.</param>
        public static Color GetColorForOffset(this GradientBrush gradient, double offset)
        {
            if (gradient == null)
            {
                throw new ArgumentNullException("gradient");
            }

            // Stops are sorted by offset so the first and last entries are the gradient ends and
            // neighbours bracket any inner offset, whatever order they were added in.
            var stops = gradient.GradientStops.OrderBy(s => s.Offset).ToArray();

            // 0 stop ?!?
            if (stops.Length == 0)
            {
                // With no stops there is no colour to interpolate, so transparent stands in for an
                // empty gradient.
                return Colors.Transparent;
            }

            // 1 stop ?!?
            if (stops.Length == 1)
            {
                // A single stop gives a solid colour, and the stop pair search below needs two
                // distinct offsets.
                return stops[0].Color;
            }

            // Offset lower than first stops' offset ?
            if (offset < stops[0].Offset)
            {
                // Offsets before the first stop clamp to its colour instead of extrapolating past
                // the range.
                return stops[0].Color;
            }

            // Offset higher than last stops' offset ?
            if (offset > stops[stops.Length - 1].Offset)
            {
                return stops[stops.Length - 1].Color;
            }

            // Offset equal to a stop
            GradientStop stop = stops.FirstOrDefault(s => s.Offset == offset);
            if (stop != null)
            {
                // An exact match returns the stop colour unchanged and keeps the pair search below
                // from needing a stop strictly on each side.
                return stop.Color;
            }

            // Offset is between two stops
            // Finds the two closest stops
            GradientStop stop0 = stops.Last(s => s.Offset < offset);
            // Both searches always find a stop here, since the offset lies strictly inside the
            // range and matches none. With duplicate offsets, stop0 is the last stop below and
            // stop1 the first above.
            GradientStop stop1 = stops.First(s => s.Offset > offset);

            // Calculate the interpolated color
            bool ScRgbLinearInterpolation = gradient.ColorInterpolationMode == ColorInterpolationMode.ScRgbLinearInterpolation;

            // Create the interpolated color
            Color result = ScRgbLinearInterpolation
                             ? CreateInterpolatedColorUsingScRgb(offset, stop0.Offset, stop0.Color, stop1.Offset, stop1.Color)
                             : CreateInterpolatedColorUsingRgb(offset, stop0.Offset, stop0.Color, stop1.Offset, stop1.Color);

            return result;
        }

        /// <summary>
        /// Creates the interpolated color using RGB.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="offset0">The offset0.</param>
        /// <param name="color0">The color0.</param>
        /// <param name="offset1">The offset1.</param>
        /// <param name="color1">The color1.</param>
        /// <returns>The interpolated color.</returns>
        public static Color CreateInterpolatedColorUsingRgb(double offset, double offset0, Color color0, double offset1, Color color1)
        {
            // The cast truncates toward zero. Example: halfway between R 0 and 255 gives 127.5,
            // stored as 127.
            byte a = (byte)Lerp(offset, offset0, color0.A, offset1, color1.A);
            byte r = (byte)Lerp(offset, offset0, color0.R, offset1, color1.R);
            byte g = (byte)Lerp(offset, offset0, color0.G, offset1, color1.G);
            byte b = (byte)Lerp(offset, offset0, color0.B, offset1, color1.B);

            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Creates the interpolated color using SC RGB.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="offset0">The offset0.</param>
        /// <param name="color0">The color0.</param>
        /// <param name="offset1">The offset1.</param>
        /// <param name="color1">The color1.</param>
        /// <returns>The interpolated color.</returns>
        public static Color CreateInterpolatedColorUsingScRgb(double offset, double offset0, Color color0, double offset1, Color color1)
        {
            // Sc values are linear floating-point channels, so blending here follows ScRgb rather
            // than the gamma-encoded bytes.
            double a = Lerp(offset, offset0, color0.ScA, offset1, color1.ScA);
            double r = Lerp(offset, offset0, color0.ScR, offset1, color1.ScR);
            double g = Lerp(offset, offset0, color0.ScG, offset1, color1.ScG);
            double b = Lerp(offset, offset0, color0.ScB, offset1, color1.ScB);

            return Color.FromScRgb((float)a, (float)r, (float)g, (float)b);
        }

        /// <summary>
        /// Linear interpolator.
        /// </summary>
        public static double Lerp(double x, double x0, double y0, double x1, double y1)
        {
            // Straight line through (x0, y0) and (x1, y1). Example: x 0.25 between 0 and 1 with y
            // from 0 to 200 gives 50. Equal x0 and x1 would divide by zero, which the caller rules
            // out by picking stops either side of x.
            return y0 + ((x - x0) * (y1 - y0) / (x1 - x0));
        }

        #endregion
    }
}
