/*
 * Groups small shared utilities: Stretch-based scale factors, a megapixel cap, pixel shader
 * loading from the Effects resources, an angle conversion, EXIF orientation reading,
 * resource-based service lookup and screen-point conversion. The methods are independent of each
 * other; the only state is the design-mode flag and a lazily cached assembly name.
 */
#region

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

#endregion

namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// Helper class.
    /// </summary>
    public static class Helper
    {
        public static readonly bool IsInDesignMode;

        static Helper()
        {
            // Evaluated once in the static constructor on a fresh DependencyObject, so the value
            // is fixed for the process lifetime.
            IsInDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }

        /// <summary>
        /// Applies the Stretch and StretchDirection rules to content of contentSize placed in
        /// availableSize. Example: available 200×100 and content 100×100 give raw scales 2 and 1;
        /// Uniform yields 1×1, UniformToFill 2×2, Fill 2×1, and Stretch.None returns 1×1.
        /// </summary>
        public static Size ComputeScaleFactor(Size availableSize, Size contentSize, Stretch stretch, StretchDirection stretchDirection)
        {
            double scaleX = 1.0;
            double scaleY = 1.0;

            if ((stretch == Stretch.Uniform || stretch == Stretch.UniformToFill || stretch == Stretch.Fill))
            {
                // Non-positive content sizes give a scale of 0 instead of dividing by zero or
                // going negative.
                scaleX = contentSize.Width <= 0 ? 0.0 : availableSize.Width / contentSize.Width;
                scaleY = contentSize.Height <= 0 ? 0.0 : availableSize.Height / contentSize.Height;

                switch (stretch)
                {
                    case Stretch.Uniform:
                        scaleX = scaleY = Math.Min(scaleX, scaleY);
                        break;

                    case Stretch.UniformToFill:
                        // With an infinite side the maximum would be infinite, so UniformToFill
                        // keeps the raw scales and lets the infinity handling below decide.
                        if (!double.IsPositiveInfinity(availableSize.Width) && !double.IsPositiveInfinity(availableSize.Height))
                            scaleX = scaleY = Math.Max(scaleX, scaleY);
                        break;

                    case Stretch.Fill:
                        // do nothing
                        break;

                    default:
                        break;
                }

                // An infinite available side copies the finite side's scale so content stays
                // proportional; if both sides are infinite, both scales become 1.
                if (double.IsPositiveInfinity(availableSize.Width))
                {
                    if (double.IsPositiveInfinity(availableSize.Height))
                    {
                        scaleY = 1.0;
                    }
                    scaleX = scaleY;
                }
                else if (double.IsPositiveInfinity(availableSize.Height))
                {
                    scaleY = scaleX;
                }

                // UpOnly raises each scale to at least 1 and DownOnly caps it at 1; Both leaves
                // them unchanged.
                switch (stretchDirection)
                {
                    case StretchDirection.UpOnly:
                        if (scaleX < 1.0)
                        {
                            scaleX = 1.0;
                        }
                        if (scaleY < 1.0)
                        {
                            scaleY = 1.0;
                        }
                        break;

                    case StretchDirection.DownOnly:
                        if (scaleX > 1.0)
                        {
                            scaleX = 1.0;
                        }
                        if (scaleY > 1.0)
                        {
                            scaleY = 1.0;
                        }
                        break;
                }
            }

            return new Size(scaleX, scaleY);
        }

        /// <summary>
        /// Returns a linear scale so that width × height after scaling stays within maxMegaPixel
        /// million pixels. Example: 4000×3000 is 12 MP; with a cap of 3 the scale is √(3/12) = 0.5,
        /// giving 2000×1500.
        /// </summary>
        public static double ComputeScaleFactorFromMaxMegaPixel(Size actualSize, double maxMegaPixel)
        {
            double scale = 1.0;
            double actualMegaPixel = actualSize.Width * actualSize.Height / 1000000;
            if (actualMegaPixel > maxMegaPixel)
            {
                scale = Math.Sqrt(maxMegaPixel / actualMegaPixel);
            }
            return scale;
        }

        private static string _assemblyShortName;
        /// <summary>
        /// Creates the Pixel Shader.
        /// </summary>
        /// <param name="relativeFile">The relative file, relative to the Effects folder in the project.</param>
        /// <returns>A new Pixel Shader instance; or null.</returns>
        internal static PixelShader CreatePixelShader(string relativeFile)
        {
            // The assembly name is looked up on first use and reused by later calls.
            if (_assemblyShortName == null)
                _assemblyShortName = typeof(Helper).Assembly.GetName().Name;

            PixelShader ps;

            try
            {
                // Builds a relative pack URI into the Effects folder of this assembly's resources.
                ps = new PixelShader
                {
                    UriSource =
                        new Uri(
                            "/" + _assemblyShortName + ";component/Effects/" + relativeFile, UriKind.Relative)
                };
            }
            catch (UriFormatException)  // This can happen while in design mode, since it uses a fake part of the assembly to construct the Uri.
            {
                // A malformed URI gives null, so callers have to accept a missing shader.
                ps = null;
            }
            return ps;
        }

        /// <summary>
        /// Converts Degree to Radian.
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        internal static double DegreeToRadian(double degree)
        {
            return degree * 0.01745329052209854;
        }

        /// <summary>
        /// Gets the Exif 'orientation' key from the image.
        /// </summary>
        public static ExifOrientation? GetExifOrientation<T>(this T imageMetadata) where T : ImageMetadata
        {
            // Only BitmapMetadata supports the query; null or any other ImageMetadata returns
            // null.
            if (imageMetadata == null || !(imageMetadata is BitmapMetadata))
                return null;

            var m = imageMetadata as BitmapMetadata;
            object orientation = m.GetQuery(ExifTags.Orientation);

            // A missing tag or a value that cannot be turned into a 16-bit unsigned number returns
            // null; the three caught exceptions are those conversion failures.
            if (orientation != null)
            {
                try
                {
                    return (ExifOrientation?)(orientation is UInt16 ? (UInt16)(ExifOrientation)orientation : Convert.ToUInt16(orientation));
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }

            return null;
        }


        public static T GetService<T>() where T : class
        {
            // Services are registered as application resources keyed by the type's short name;
            // FindResource throws if the key is absent, and a resource of another type gives null.
            return Application.Current.FindResource(typeof(T).Name) as T;
        }

        /// <summary>
        /// Returns p in screen coordinates divided by the device scale. Example: at 150% scaling
        /// M11 is 1.5, so a screen X of 300 becomes 200.
        /// </summary>
        public static Point PointToScreen(FrameworkElement frameworkElement, Point p)
        {
            // Calcul of p sometimes wrong, on blurring inkDisplay, the tableHost search causes a deactivate/activate mess of the window.
            p = frameworkElement.PointToScreen(p);

            // The source is taken from the element itself, so the element has to be connected to a
            // presentation source.
            PresentationSource presentationSource = PresentationSource.FromVisual(frameworkElement);
            p.X = p.X / presentationSource.CompositionTarget.TransformToDevice.M11;
            p.Y = p.Y / presentationSource.CompositionTarget.TransformToDevice.M22;

            return p;
        }
    }
}
