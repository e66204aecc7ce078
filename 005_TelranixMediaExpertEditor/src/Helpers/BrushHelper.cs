/*
 * Compares brushes by value, and renders a brush-filled geometry into a bitmap, optionally with a
 * blurred soft edge. Equals dispatches on x's runtime type to the solid, linear or radial
 * comparison; the gradient ones share EqualsInternal and GradientStopsEquals. Any other brush type
 * counts as equal only when both arguments are the same reference. GenerateBrush builds two Path
 * elements, the second masked by the first, and renders them at 96 DPI into a frozen bitmap.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Telranix.MediaExpert.Editor.Helpers
{
    internal static class BrushHelper
    {
        internal static bool Equals(System.Windows.Media.Brush x, System.Windows.Media.Brush y)
        {
            // The same reference, or both null, gives true, and a single null gives false. When y
            // has a different type than x, the cast yields null and the result is false.
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;

            var solidBrush = x as SolidColorBrush;
            if (solidBrush != null)
                return Equals(solidBrush, y as SolidColorBrush);

            var linearBrush = x as LinearGradientBrush;
            if (linearBrush != null)
                return Equals(linearBrush, y as LinearGradientBrush);

            var radialBrush = x as RadialGradientBrush;
            return radialBrush != null && Equals(radialBrush, y as RadialGradientBrush);
        }

        private static bool Equals(SolidColorBrush x, SolidColorBrush y)
        {
            // Only color and opacity are compared; transforms of solid brushes are ignored.
            return x != null
                   && y != null
                   && x.Color == y.Color 
                   && x.Opacity == y.Opacity;
        }

        private static bool Equals(LinearGradientBrush x, LinearGradientBrush y)
        {
            return EqualsInternal(x, y)
                   && x.EndPoint == y.EndPoint
                   && x.StartPoint == y.StartPoint;
        }

        private static bool Equals(RadialGradientBrush x, RadialGradientBrush y)
        {
            return EqualsInternal(x, y)
                   && x.Center == y.Center
                   && x.GradientOrigin == y.GradientOrigin
                   && x.RadiusX == y.RadiusX
                   && x.RadiusY == y.RadiusY;
        }

        private static bool EqualsInternal(GradientBrush x, GradientBrush y)
        {
            // Transform and RelativeTransform are compared with ==, which for Transform compares
            // references. Equal but separately created transforms therefore make the brushes
            // unequal.
            return x != null
                   && y != null
                   && GradientStopsEquals(x.GradientStops, y.GradientStops)
                   && x.Opacity == y.Opacity
                   && x.MappingMode == y.MappingMode
                   && x.SpreadMethod == y.SpreadMethod
                   && x.RelativeTransform == y.RelativeTransform
                   && x.Transform == y.Transform;
        }

        internal static BitmapSource GenerateBrush(Brush fill, Geometry geometry, double hardness = 1d)
        {
            // Returns null for a null fill, for a null geometry, or for a geometry whose bounds
            // have zero width or height.
            if (geometry == null || geometry.Bounds.Width == 0d || geometry.Bounds.Height == 0d || fill == null)
                return null;

            //create a clip by rendering a path to RenderTargetBitmap.
            var intWidth = (int)(Math.Ceiling(geometry.Bounds.Width));
            var intHeight = (int)(Math.Ceiling(geometry.Bounds.Height));

            var drawingPath = new Path()
                              {
                                  Data = geometry,
                                  Fill = fill,
                                  Height = intHeight,
                                  StrokeThickness = 0,
                                  Width = intWidth
                              };
            Visual drawingVisual = drawingPath;
            var arrangeRect = new Rect(0, 0, intWidth, intHeight);
            // The paths are not in a visual tree, so they are arranged by hand at the pixel size
            // before rendering.
            drawingPath.Arrange(arrangeRect);
            // A hardness in [0, 1) adds a blur with radius (largest side × (1 − hardness))^1.6.
            // For example, a 100 × 50 shape at hardness 0.5 gives 50^1.6 ≈ 523. Hardness 1 or
            // more, or below 0, leaves the edges sharp.
            if (hardness >= 0.0 && hardness < 1.0)
            {
                var maxDim = Math.Max(intWidth, intHeight);
                var radius = Math.Pow(maxDim * (1 - hardness), 1.6);
                drawingPath.Effect = new BlurEffect()
                                     {
                                         Radius = radius
                                     };
            }

            // creates one last path to trim anti aliasing
            drawingPath = new Path
                          {
                              Data = geometry,
                              Fill = fill,
                              OpacityMask = new VisualBrush(drawingVisual),
                          };
            // The second path fills the same geometry and uses the first, possibly blurred, path
            // as its opacity mask. The blur then fades the fill inside the shape, while the shape
            // keeps the blur from spilling outside it.
            drawingPath.Arrange(arrangeRect);

            var clip = new RenderTargetBitmap(intWidth, intHeight, 96, 96, PixelFormats.Default);
            clip.Render(drawingPath);
            clip.Freeze();
            return clip;
        }

        /// <summary>
        /// Stops are compared pairwise in order, so the same stops in a different order count as
        /// different.
        /// </summary>
        private static bool GradientStopsEquals(GradientStopCollection x, GradientStopCollection y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null || x.Count != y.Count)
                return false;

            for (int i = 0; i < x.Count; i++)
            {
                var stopX = x[i];
                var stopY = y[i];
                if (stopX.Color != stopY.Color
                    || stopX.Offset != stopY.Offset)
                    return false;
            }
            return true;
        }
    }
}
