/*
 * Loads, measures, shrinks and renders WPF bitmaps, and computes stretch scale factors. The Uri
 * and Stream overloads use only the first decoded frame. GetThumbnail, GetImage and Render share
 * one path: read the pixel size, and if either side exceeds longEdge, ask ComputeScaleFactor for a
 * uniform, shrink-only factor and wrap the source in a TransformedBitmap. GetStretchMetrics gives
 * Stretch-style scaling for rectangles, and GetStretchedBounds uses it to center a stretched size.
 * The helpers keep no shared state, so their calls can come in any order.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.Core
{
    /// <summary>
    /// Stateless helpers. Every method works only on its arguments and on what it creates itself.
    /// </summary>
    public static class BitmapHelper
    {
        /// <summary>
        /// Sizes the Image control to the bitmap's pixel dimensions with Stretch.None, so the
        /// picture is neither scaled nor clipped by layout.
        /// </summary>
        public static Image CreateImage(Uri uriSource)
        {
            BitmapImage bitmap = new BitmapImage(uriSource);
            return new Image { Source = bitmap, Stretch = System.Windows.Media.Stretch.None, Width = bitmap.PixelWidth, Height = bitmap.PixelHeight };
        }

        public static bool TryGetPixelSize(Uri uriSource, out int pixelWidth, out int pixelHeight)
        {
            // CacheOption.None decodes the header without caching pixels, which is enough to read
            // the frame size. Colour profiles are ignored because they don't affect dimensions.
            var decoder = BitmapDecoder.Create(uriSource, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None);
            if (decoder != null)
            {
                // Only the first frame is measured. For multi-frame formats the other frames may
                // have different sizes.
                BitmapFrame frame = decoder.Frames[0];
                pixelWidth = frame.PixelWidth;
                pixelHeight = frame.PixelHeight;
                return true;
            }
            else
            {
                // The out parameters must be assigned on every path, so a failed decode reports 0
                // × 0 along with false.
                pixelWidth = 0;
                pixelHeight = 0;
                return false;
            }
        }

        public static bool TryGetPixelSize(Stream stream, out int pixelWidth, out int pixelHeight)
        {
            // Same measuring as the Uri overload, but the bytes come from the caller's stream,
            // which this method neither rewinds nor closes.
            var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None);
            if (decoder != null)
            {
                BitmapFrame frame = decoder.Frames[0];
                pixelWidth = frame.PixelWidth;
                pixelHeight = frame.PixelHeight;
                return true;
            }
            else
            {
                pixelWidth = 0;
                pixelHeight = 0;
                return false;
            }
        }

        /// <summary>
        /// Créer un vrai pixel miniature de la photo. 
        /// </summary>
        public static BitmapSource GetThumbnail(Uri uriSource, int longEdge)
        {
            // Decodes lazily with no caching. Only the chosen source's pixels are pulled when the
            // result is later drawn.
            var bitmapDecoder = BitmapDecoder.Create(uriSource, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None);
            var bitmapFrame = bitmapDecoder.Frames[0];

            // Choose thumbnail if exists.
            BitmapSource image = bitmapFrame.Thumbnail ?? (BitmapSource)bitmapFrame;

            // Resize to specified dimensions
            double width = (double)image.PixelWidth;
            double height = (double)image.PixelHeight;

            var transform = System.Windows.Media.Matrix.Identity;
            // An image already within the limit on both sides keeps the identity matrix and is
            // returned unwrapped.
            if (width > longEdge || height > longEdge)
            {
                Size availableSize = new Size(width, height);
                Size contentSize = new Size(longEdge, longEdge);
                // The limit square is passed as the available space and the image as the content.
                // For 4000×3000 with longEdge 200 this gives scaleX 0.05 and scaleY ≈0.067, and
                // Uniform picks 0.05 for both, giving 200×150.
                Size scale = ComputeScaleFactor(contentSize, availableSize,
                    System.Windows.Media.Stretch.Uniform,
                    StretchDirection.DownOnly);

                // Matrix is a struct held in a local, so Scale changes this copy in place. The
                // identity check below then sees the change.
                transform.Scale(scale.Width, scale.Height);
            }

            // Skipping the wrapper when no scaling applies keeps the original frame or embedded
            // thumbnail as the returned object.
            if (!transform.IsIdentity)
            {
                image = new TransformedBitmap(
                    image,
                    new System.Windows.Media.MatrixTransform(transform));
            }

            return image;
        }

        public static BitmapSource GetThumbnail(Stream stream, int longEdge)
        {
            // Same flow as the Uri overload, with an embedded thumbnail preferred over the full
            // frame. The stream is read lazily, so it has to stay readable until the result is
            // drawn.
            var bitmapDecoder = BitmapDecoder.Create(stream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None);
            var bitmapFrame = bitmapDecoder.Frames[0];

            // Choose thumbnail if exists.
            BitmapSource image = bitmapFrame.Thumbnail ?? (BitmapSource)bitmapFrame;

            // Resize to specified dimensions
            double width = (double)image.PixelWidth;
            double height = (double)image.PixelHeight;

            var transform = System.Windows.Media.Matrix.Identity;
            if (width > longEdge || height > longEdge)
            {
                Size availableSize = new Size(width, height);
                Size contentSize = new Size(longEdge, longEdge);
                Size scale = ComputeScaleFactor(contentSize, availableSize,
                    System.Windows.Media.Stretch.Uniform,
                    StretchDirection.DownOnly);

                transform.Scale(scale.Width, scale.Height);
            }

            if (!transform.IsIdentity)
            {
                image = new TransformedBitmap(
                    image,
                    new System.Windows.Media.MatrixTransform(transform));
            }

            return image;
        }



        /// <summary>
        /// Loads through BitmapImage rather than a raw decoder, so no embedded thumbnail is used
        /// and the full image is always the source before downscaling.
        /// </summary>
        public static BitmapSource GetImage(Uri uriSource, int longEdge, bool isAsync = true)
        {
            BitmapSource bitmapSource = new BitmapImage();
            ((BitmapImage)bitmapSource).BeginInit();
            // OnLoad makes EndInit decode and cache the whole image at once. With isAsync left
            // true, the default cache option applies instead.
            if (!isAsync)
            {
                ((BitmapImage)bitmapSource).CacheOption = BitmapCacheOption.OnLoad;
            }
            ((BitmapImage)bitmapSource).UriSource = uriSource;
            ((BitmapImage)bitmapSource).EndInit();

            // The pixel size read here decides whether scaling is needed, using the same longEdge
            // rule as GetThumbnail.
            double width = bitmapSource.PixelWidth;
            double height = bitmapSource.PixelHeight;
            var transform = System.Windows.Media.Matrix.Identity;
            if (width > longEdge || height > longEdge)
            {
                Size availableSize = new Size(width, height);
                Size contentSize = new Size(longEdge, longEdge);
                Size scale = ComputeScaleFactor(contentSize, availableSize,
                    System.Windows.Media.Stretch.Uniform,
                    StretchDirection.DownOnly);

                transform.Scale(scale.Width, scale.Height);
            }

            if (!transform.IsIdentity)
            {
                bitmapSource = new TransformedBitmap(
                    bitmapSource,
                    new System.Windows.Media.MatrixTransform(transform));
            }
            return bitmapSource;
        }

        public static BitmapSource GetImage(Stream stream, int longEdge, bool isAsync = true)
        {
            // The cache option is always OnLoad here, so the stream is fully read during EndInit
            // and can be closed by the caller afterwards.
            BitmapSource bitmapSource = new BitmapImage();
            ((BitmapImage)bitmapSource).BeginInit();
            ((BitmapImage)bitmapSource).CacheOption = BitmapCacheOption.OnLoad;
            ((BitmapImage)bitmapSource).StreamSource = stream;
            ((BitmapImage)bitmapSource).EndInit();

            // Downscaling follows the same steps as the Uri overload. For example, a 600×800 image
            // with longEdge 400 becomes 300×400.
            double width = bitmapSource.PixelWidth;
            double height = bitmapSource.PixelHeight;
            var transform = System.Windows.Media.Matrix.Identity;
            if (width > longEdge || height > longEdge)
            {
                Size availableSize = new Size(width, height);
                Size contentSize = new Size(longEdge, longEdge);
                Size scale = ComputeScaleFactor(contentSize, availableSize,
                    System.Windows.Media.Stretch.Uniform,
                    StretchDirection.DownOnly);

                transform.Scale(scale.Width, scale.Height);
            }

            if (!transform.IsIdentity)
            {
                bitmapSource = new TransformedBitmap(
                    bitmapSource,
                    new System.Windows.Media.MatrixTransform(transform));
            }
            return bitmapSource;
        }

        #region ComputeScaleFactor

        /// <summary>
        /// Computes the scale factor for the horizontal and vertical directions
        /// necessary to display the content (contentSize) in the
        /// available space (availableSize)
        /// </summary>
        /// <param name="availableSize">Space available for the content</param>
        /// <param name="contentSize">Dimension of the content</param>
        /// <param name="stretch">Stretch mode</param>
        /// <param name="stretchDirection">Stretch direction</param>
        /// <returns>Scale factor</returns>
        public static Size ComputeScaleFactor(
            Size availableSize,
            Size contentSize,
            System.Windows.Media.Stretch stretch,
            System.Windows.Controls.StretchDirection stretchDirection)
        {
            // Compute scaling factors for both axes
            Double scaleX = 1.0;
            // Both factors start at 1, which is the result returned unchanged for Stretch.None.
            Double scaleY = 1.0;

            // A positive-infinite available dimension counts as unconstrained and later takes the
            // other axis's factor.
            bool isConstrainedWidth =
                !Double.IsPositiveInfinity(availableSize.Width);
            bool isConstrainedHeight =
                !Double.IsPositiveInfinity(availableSize.Height);

            // Only these three modes compute ratios. Any other mode falls through to (1, 1).
            if ((stretch == System.Windows.Media.Stretch.Uniform ||
                stretch == System.Windows.Media.Stretch.UniformToFill ||
                stretch == System.Windows.Media.Stretch.Fill))
            {
                // A content side of zero or less yields a factor of 0 rather than dividing by
                // zero.
                scaleX = (contentSize.Width <= 0) ? 0.0
                    : availableSize.Width / contentSize.Width;
                scaleY = (contentSize.Height <= 0) ? 0.0
                    : availableSize.Height / contentSize.Height;

                switch (stretch)
                {
                    case System.Windows.Media.Stretch.Uniform:
                        // Uniform uses the smaller ratio for both axes so the whole content fits.
                        // Available 200×200 with content 400×100 gives min(0.5, 2) = 0.5.
                        scaleX =
                            scaleY = Math.Min(scaleX, scaleY);
                        break;

                    case System.Windows.Media.Stretch.UniformToFill:
                        // UniformToFill takes the larger ratio, but only when both sides are
                        // bounded. Otherwise the infinity rules below decide.
                        if (isConstrainedWidth && isConstrainedHeight)
                            scaleX =
                                scaleY = Math.Max(scaleX, scaleY);
                        break;

                    case System.Windows.Media.Stretch.Fill:

                        break;
                }

                // With no bound on either axis the content keeps its natural size. With one bound,
                // the bounded axis's factor is copied to the other.
                if (!isConstrainedWidth && !isConstrainedHeight)
                    scaleX = scaleY = 1.0;
                else if (!isConstrainedWidth)
                    scaleX = scaleY;
                else if (!isConstrainedHeight)
                    scaleY = scaleX;

                // The direction clamp runs last, after the Uniform or Fill choice and the infinity
                // copy. StretchDirection.Both leaves the factors untouched.
                switch (stretchDirection)
                {
                    case StretchDirection.UpOnly:
                        if (scaleX < 1.0)
                            scaleX = 1.0;
                        if (scaleY < 1.0)
                            scaleY = 1.0;
                        break;

                    // DownOnly caps each factor at 1, so content already smaller than the space is
                    // never enlarged.
                    case StretchDirection.DownOnly:
                        if (scaleX > 1.0)
                            scaleX = 1.0;
                        if (scaleY > 1.0)
                            scaleY = 1.0;
                        break;
                }
            }

            // The returned Size carries the horizontal factor in Width and the vertical factor in
            // Height, not a pixel size.
            return new Size(scaleX, scaleY);
        }
        #endregion

        /// <summary>
        /// Extension method. Stretches the bounds' size into this rect with no stroke, then centers
        /// the result. For rect (0,0,100,50), bounds 20×20 and Uniform, the scales 5 and 2.5 become
        /// 2.5, giving 50×50 placed at (25,0).
        /// </summary>
        public static Rect GetStretchedBounds(this Rect rect, Rect bounds, System.Windows.Media.Stretch mode)
        {
            double xs, ys, dx, dy;
            System.Windows.Size size;

            // Only the stretched size is used here. The scales and offsets are computed but not
            // needed for the centering.
            GetStretchMetrics(mode, 0.0, rect.Size, bounds, out xs, out ys, out dx, out dy, out size);

            // Half of the leftover width and height is added to the origin, so an oversized result
            // (UniformToFill) gets negative offsets and overhangs both edges equally.
            return new Rect(rect.X + (rect.Width - size.Width) * 0.5, rect.Y + (rect.Height - size.Height) * 0.5, size.Width, size.Height);
        }

        #region GetStretchMetrics

        /// <summary>
        /// Computes per-axis scales, a translation and the final size that fit a geometry's bounds,
        /// plus a stroke, into an available size. Empty bounds short-circuit to neutral values.
        /// </summary>
        internal static void GetStretchMetrics(
            System.Windows.Media.Stretch mode,
            double strokeThickness,
            Size availableSize,
            Rect geometryBounds,
            out double xScale,
            out double yScale,
            out double dX,
            out double dY,
            out Size stretchedSize)
        {
            if (!geometryBounds.IsEmpty)
            {
                // Half the stroke lies outside the geometry on each side, so the geometry is inset
                // by this amount.
                double shapeWidth = strokeThickness / 2.0;
                bool isOneDimensional = false;

                // Compute scaling factors for both axes
                xScale = Math.Max(availableSize.Width - strokeThickness, 0.0);
                yScale = Math.Max(availableSize.Height - strokeThickness, 0.0);
                // The offsets move the bounds' top-left corner to (half-stroke, half-stroke). For
                // bounds starting at (10, 5) with no stroke, dX = -10 and dY = -5.
                dX = shapeWidth - geometryBounds.Left;
                dY = shapeWidth - geometryBounds.Top;

                // A width that is effectively zero, like a vertical line, keeps scale 1 and marks
                // the shape one-dimensional, so the uniform logic below cannot collapse the other
                // axis to it.
                if (geometryBounds.Width > xScale * Double.Epsilon)
                {
                    xScale = xScale / geometryBounds.Width;
                }
                else
                {
                    xScale = 1.0;
                    isOneDimensional = true;
                }

                if (geometryBounds.Height > yScale * Double.Epsilon)
                {
                    yScale = yScale / geometryBounds.Height;
                }
                else
                {
                    yScale = 1.0;
                    isOneDimensional = true;
                }

                // Fill and one-dimensional shapes keep independent scales. Every other mode,
                // Stretch.None included, is made uniform.
                if (mode != System.Windows.Media.Stretch.Fill && !isOneDimensional)
                {
                    if (mode == System.Windows.Media.Stretch.Uniform)
                    {
                        if (yScale > xScale)
                        {
                            yScale = xScale;
                        }
                        else
                        {
                            xScale = yScale;
                        }
                    }
                    else  // Uniform to fill
                    {
                        // Any mode other than Fill and Uniform takes the larger scale here, so the
                        // stretched shape covers the available size on both axes.
                        if (xScale > yScale)
                        {
                            yScale = xScale;
                        }
                        else
                        {
                            xScale = yScale;
                        }
                    }
                }

                // The stroke is added back in full so the reported size includes the outline on
                // both sides.
                stretchedSize = new Size(
                    (geometryBounds.Width * xScale) + strokeThickness,
                    (geometryBounds.Height * yScale) + strokeThickness);
            }
            else
            {
                // Empty bounds give neutral scales, no offset and a zero size, so callers such as
                // GetStretchedBounds produce a zero-size rect centered in theirs.
                xScale = yScale = 1.0;
                dX = dY = 0.0;
                stretchedSize = new Size(0.0, 0.0);
            }
        }

        #endregion


        /// <summary>
        /// Create a thumbnailed bitmap from the current UI visual.
        /// </summary>
        /// <param name="visual">The UI element to thumbnail</param>
        /// <param name="longEdge">The long edges of the thumbnail.</param>
        /// <returns>An image of the UI element.</returns>
        public static BitmapSource Render(System.Windows.FrameworkElement visual, int longEdge = int.MaxValue)
        {
            // Make sure the visual has some width/height.
            double width = visual.Width;
            double height = visual.Height;
            // Width and Height are NaN unless set explicitly on the element. Layout's ActualWidth
            // is not consulted.
            if (double.IsNaN(width) || double.IsNaN(height))
                throw new FormatException(
                  "You need to indicate the Width and Height values of the UIElement.");

            // At 96 DPI one device-independent unit maps to one pixel, so the target's pixel size
            // equals Width × Height. Convert.ToInt32 rounds fractional sizes.
            System.Windows.Media.Imaging.RenderTargetBitmap
              bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap(
              Convert.ToInt32(width), Convert.ToInt32(height),
              96,			// WPF default DPI.
              96,
              System.Windows.Media.PixelFormats.Pbgra32
            );
            // Render draws the visual as it currently stands. Layout is not run here.
            bitmap.Render(visual);

            var transform = System.Windows.Media.Matrix.Identity;
            // The default longEdge of int.MaxValue never triggers scaling. A smaller value shrinks
            // the capture with the same shrink-only uniform rule.
            if (width > longEdge || height > longEdge)
            {
                Size availableSize = new Size(width, height);
                Size contentSize = new Size(longEdge, longEdge);
                Size scale = ComputeScaleFactor(contentSize, availableSize,
                    System.Windows.Media.Stretch.Uniform,
                    StretchDirection.DownOnly);

                transform.Scale(scale.Width, scale.Height);
            }

            if (!transform.IsIdentity)
            {
                return new TransformedBitmap(
                    bitmap,
                    new System.Windows.Media.MatrixTransform(transform));
            }

            return bitmap;
        }

        ///
        /// Create a BitmapSource from a byte array
        ///
        public static System.Windows.Media.Imaging.BitmapSource GetImageFromBytes(byte[] bytes)
        {
            // OnLoad copies the decoded pixels during EndInit, so disposing the MemoryStream at
            // the end of this block does not affect the returned bitmap.
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                System.Windows.Media.Imaging.BitmapImage wpfBitmap
                  = new System.Windows.Media.Imaging.BitmapImage();
                wpfBitmap.BeginInit();
                wpfBitmap.StreamSource = stream;
                wpfBitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                wpfBitmap.EndInit();
                // Freezing makes the bitmap read-only, so it can be handed to other threads, such
                // as the UI thread.
                wpfBitmap.Freeze();

                return wpfBitmap;
            }
        }

        ///
        /// Create a BitmapSource from a byte array
        ///
        public static System.Windows.Media.Imaging.BitmapSource GetImageFromBytesOnDemand(byte[] bytes)
        {
            // This stream stays referenced by the bitmap as its source, because decoding may
            // happen after this method returns.
            MemoryStream stream = new MemoryStream(bytes);
            {
                System.Windows.Media.Imaging.BitmapImage wpfBitmap
                  = new System.Windows.Media.Imaging.BitmapImage();
                wpfBitmap.BeginInit();
                wpfBitmap.StreamSource = stream;
                // With the default cache option, pixel decoding can be deferred until first use,
                // unlike the OnLoad variant above.
                wpfBitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.Default;
                wpfBitmap.EndInit();
                wpfBitmap.Freeze();

                return wpfBitmap;
            }
        }

        #region Get Based Images for best performances

        /// <summary>
        /// Re-encodes the first frame as a Windows Media Photo file in the temp folder, then loads
        /// it back through BitmapImage at half its pixel size in each direction.
        /// </summary>
        public static BitmapSource GetHDPhoto(Uri bitmapUri)
        {
            // Create HD photo decoder
            var hdDecoder = BitmapDecoder.Create(bitmapUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
            var hdFrame = hdDecoder.Frames[0];

            // Create lossy photo encoder
            var jpegEncoder = new WmpBitmapEncoder();
            // The frame is added as decoded with its pixel format preserved, and the encoder's
            // default settings decide the output quality.
            jpegEncoder.Frames.Add(hdFrame);

            // Create temp file in which to save photo
            var tempFile = System.IO.Path.GetTempFileName().Replace(".tmp", ".wdp");
            using (var fs = new FileStream(tempFile, FileMode.Create))
                jpegEncoder.Save(fs);

            // The temp file is reopened read-only and shared, so the BitmapImage below can read
            // the same path while this stream is open.
            using (Stream imageStreamSource = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Create lossy photo decoder
                var jpegDecoder = new WmpBitmapDecoder(imageStreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                // The re-decoded frame only supplies the pixel dimensions used for the decode
                // size.
                hdFrame = jpegDecoder.Frames[0];

                // Render lossly photo
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                bitmapImage.UriSource = new Uri(tempFile);
                // Specify bigger size to force larger detail
                bitmapImage.DecodePixelWidth = hdFrame.PixelWidth >> 1;
                // The shift halves each dimension with integer truncation: 4001×3000 becomes
                // 2000×1500. Both sizes are set, so the aspect ratio is kept.
                bitmapImage.DecodePixelHeight = hdFrame.PixelHeight >> 1;
                bitmapImage.EndInit();

                // The BitmapImage loads from the temp file's URI with the default cache option.
                return bitmapImage;
            }
        }

        public static BitmapSource GetBitmap(Uri bitmapUri, BitmapCreateOptions createOptions = BitmapCreateOptions.None, BitmapCacheOption cacheOption = BitmapCacheOption.Default)
        {
            // Create HD photo decoder
            var hdDecoder = BitmapDecoder.Create(bitmapUri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None);
            var hdFrame = hdDecoder.Frames[0];
            // The first frame is always scaled by half on both axes regardless of its size. For
            // example, 4000×3000 becomes 2000×1500.
            var bitmapImage = new TransformedBitmap(hdFrame, new ScaleTransform(0.5, 0.5));

            return bitmapImage;
        }
        #endregion
    }

    /// <summary>
    /// Sealed BitmapSource subclass that supplies only the Freezable factory hook and no pixel data
    /// of its own.
    /// </summary>
    public sealed class MyBitmapSource : BitmapSource
    {
        /// <summary>
        /// Freezable uses this override to create new instances of the same type when cloning.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new MyBitmapSource();
        }
    }
}
