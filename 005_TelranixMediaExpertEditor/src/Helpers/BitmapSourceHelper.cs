/*
 * Collects WPF bitmap routines for the editor: color-distance tests, decoding files, cropping
 * regions, sampling single pixels, rasterizing elements into frozen bitmaps, saving PNG and
 * trimming transparent borders. Orientation handling runs from
 * RotateAndFlipFromInternalExifMetadata, CreateThumbnail and ScaleBitmapSource into
 * RotateFlipScale. RotateFlipScale combines an optional scale, the rotation from
 * ConvertToRotateTransform and a mirror into one TransformedBitmap. Rasterize(FrameworkElement,
 * Geometry, ...) sets a per-thread flag for the length of a capture and temporarily strips the
 * element's RenderTransform. It restores both on every exit, including early returns and
 * exceptions.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Editor.Helpers
{
    public static class BitmapSourceHelper
    {
        /// <summary>
        /// Marked ThreadStatic, so each thread has its own flag, starting at false. Rasterize sets
        /// it for the length of a capture, and the internal setter lets other code in the assembly
        /// change it too.
        /// </summary>
        [ThreadStatic]
        private static bool _isRasterizing;

        /// <summary>
        /// Reads only the calling thread's flag, so a check on one thread never sees a capture
        /// running on another thread.
        /// </summary>
        public static bool IsRasterizing
        {
            get { return _isRasterizing; }
            internal set { _isRasterizing = value; }
        }

        /// <summary>
        /// Weights each color channel difference by the source alpha, so a fully transparent source
        /// is matched on alpha alone. Each RGB term is (1 + d²) × sourceAlpha / 256 in integer
        /// math, and the alpha term is d² unweighted. Example: an opaque source (alpha 255) with
        /// red off by 10 and the rest equal gives red 101 × 255 / 256 = 100, green and blue 255 /
        /// 256 = 0, and alpha 0. The total is 100, which passes for any tolerance of 100 or more.
        /// </summary>
        public static bool CheckPixelTolerance(PixelColor sourceColor, PixelColor pixelColor, double tolerance)
        {
            int totalDelta = 0;
            int delta = sourceColor.Red - pixelColor.Red;
            totalDelta += (1 + (delta * delta)) * sourceColor.Alpha / 256;
            delta = sourceColor.Green - pixelColor.Green;
            totalDelta += (1 + (delta * delta)) * sourceColor.Alpha / 256;
            delta = sourceColor.Blue - pixelColor.Blue;
            totalDelta += (1 + (delta * delta)) * sourceColor.Alpha / 256;
            delta = sourceColor.Alpha - pixelColor.Alpha;
            totalDelta += delta * delta;
            return totalDelta <= tolerance;
        }

        /// <summary>
        /// Uses the same weighted sum as CheckPixelTolerance, but first rescales tolerance: t
        /// becomes (int)(t² × 256), then that value squared times 4. For t = 0.5 this gives 64,
        /// then 16384. For t = 1 it gives 262144, which is above the largest possible sum (3 ×
        /// 64771 + 65025 = 259338), so every pair of colors matches.
        /// </summary>
        public static bool CheckColorTolerance(System.Windows.Media.Color sourceColor, System.Windows.Media.Color color, double tolerance)
        {
            tolerance = (int)(tolerance * tolerance * 256);
            tolerance = tolerance * tolerance * 4;
            int totalDelta = 0;
            int delta = sourceColor.R - color.R;
            totalDelta += (1 + (delta * delta)) * sourceColor.A / 256;
            delta = sourceColor.G - color.G;
            totalDelta += (1 + (delta * delta)) * sourceColor.A / 256;
            delta = sourceColor.B - color.B;
            totalDelta += (1 + (delta * delta)) * sourceColor.A / 256;
            delta = sourceColor.A - color.A;
            totalDelta += delta * delta;
            return totalDelta <= tolerance;
        }

        /// <summary>
        /// Maps only the rotation part of an EXIF orientation: the right-rotated cases give -90
        /// degrees, the left-rotated cases give 90, and Rotated180 gives 180. Other values, such as
        /// NormalFlipY and Rotated180FlipY, get no rotation here; RotateFlipScale adds the
        /// mirroring separately.
        /// </summary>
        public static RotateTransform ConvertToRotateTransform(ExifOrientation orientation, double addedAngle = 0)
        {
            RotateTransform rotateTransform = null;
            switch (orientation)
            {
                case ExifOrientation.RotatedRightFlipX:
                case ExifOrientation.RotatedRight:
                    rotateTransform = new RotateTransform(-90);
                    break;
                case ExifOrientation.RotatedLeftFlipX:
                case ExifOrientation.RotatedLeft:
                    rotateTransform = new RotateTransform(90);
                    break;
                case ExifOrientation.Rotated180:
                    rotateTransform = new RotateTransform(180);
                    break;
            }

            // addedAngle is summed onto the EXIF angle, so RotatedRight plus 90 yields a 0-degree
            // transform rather than null. Null is returned only when there is no EXIF rotation and
            // addedAngle is 0.
            if (addedAngle != 0)
            {
                if (rotateTransform == null)
                    rotateTransform = new RotateTransform(addedAngle);
                else
                    rotateTransform.Angle += addedAngle;
            }

            return rotateTransform;
        }

        public static RenderTargetBitmap CreateRenderBitmap(double width, double height)
        {
            // RenderTargetBitmap does not support 0 width or height
            int intWidth = (int)Math.Round(width);
            int intHeight = (int)Math.Round(height);
            // Rounding happens before the check: a width of 0.4 rounds to 0 and yields null, while
            // 0.6 rounds to 1 and gives a one-pixel bitmap. Callers must handle null.
            if (intWidth >= 1 && intHeight >= 1)
            {
                return new RenderTargetBitmap(intWidth, intHeight, 96, 96, PixelFormats.Default);
            }
            return null;
        }

        /// <summary>
        /// With no size given, the thumbnail is fitted into 256 × 256. Orientation and scaling go
        /// through ScaleBitmapSource, which uses RotateFlipScale's Uniform and DownOnly defaults.
        /// </summary>
        public static BitmapSource CreateThumbnail(this BitmapSource source, Size? desiredSize = null, ExifOrientation orientation = ExifOrientation.Normal)
        {
            if (desiredSize == null)
                desiredSize = new Size(256, 256);
            var thumbnail = ScaleBitmapSource(source, desiredSize.Value, orientation);
            // Freezing makes the thumbnail immutable, so it can be handed to other threads.
            thumbnail.Freeze();

            return thumbnail;
        }

        /// <summary>
        /// Copies the whole file into memory and closes it before decoding, so the file is not held
        /// open afterwards. FileShare.ReadWrite lets the read succeed while another process has the
        /// file open for writing. A missing file or a NotSupportedException gives null; other
        /// exceptions reach the caller.
        /// </summary>
        public static BitmapSource DecodeImage(string fileName)
        {
            try
            {
                if (!File.Exists(fileName))
                    return null;
                var stream = new MemoryStream();
                using (var fstream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    StreamHelper.CopyStream(fstream, stream);
                    // Rewinds so the decoder starts at the first byte, wherever the copy left the
                    // position.
                    stream.Position = 0;
                }
                return DecodeImage(stream);
            }
            catch (NotSupportedException)
            {
                // No protection decoder
            }
            return null;
        }

        public static BitmapSource DecodeImage(MemoryStream stream)
        {
            // BitmapDecoder.Create chooses the decoder from the stream contents. Only the first
            // frame is returned, so any further frames of a multi-frame image are dropped.
            BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.None);
            BitmapSource image = decoder.Frames[0].Clone();
            return image;
        }

        /// <summary>
        /// Copies a region of any ImageSource into a new 96 DPI bitmap. The region is snapped to
        /// whole units: X and Y are floored, width and height are ceiled. For example, X 10.6 with
        /// Width 20.2 becomes X 10 with Width 21.
        /// </summary>
        public static BitmapSource GetBitmapPart(ImageSource bitmapSource, Rect boundToCopy)
        {
            boundToCopy.X = Math.Floor(boundToCopy.X);
            boundToCopy.Y = Math.Floor(boundToCopy.Y);
            boundToCopy.Width = Math.Ceiling(boundToCopy.Width);
            boundToCopy.Height = Math.Ceiling(boundToCopy.Height);

            //the final image
            var finalImage = CreateRenderBitmap(boundToCopy.Width, boundToCopy.Height);

            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                // The absolute Viewbox makes the brush show only the snapped region, painted onto
                // a rectangle of that size at the origin.
                var brush = new ImageBrush(bitmapSource)
                {
                    Viewbox = boundToCopy,
                    ViewboxUnits = BrushMappingMode.Absolute,
                };
                context.DrawRectangle(brush, null, new Rect(boundToCopy.Size));
            }

            finalImage.Render(visual);

            return finalImage;
        }

        /// <summary>
        /// Clamps the position into the image first, so points outside return the nearest edge
        /// pixel. For example, (-5, 20) on a 10 × 10 image reads pixel (0, 9).
        /// </summary>
        public static Color GetPixelColorAtPosition(Point position, BitmapSource bitmapSource)
        {
            if (position.X < 0)
                position.X = 0;
            if (position.X >= bitmapSource.PixelWidth)
                position.X = bitmapSource.PixelWidth - 1;
            if (position.Y < 0)
                position.Y = 0;
            if (position.Y >= bitmapSource.PixelHeight)
                position.Y = bitmapSource.PixelHeight - 1;

            if (bitmapSource.Format == PixelFormats.Indexed4)
            {
                var pixels = new byte[1];
                var stride = (bitmapSource.PixelWidth*bitmapSource.Format.BitsPerPixel + 3)/4;
                bitmapSource.CopyPixels(new Int32Rect((int)position.X, (int)position.Y, 1, 1), pixels, stride, 0);
                // For 4-bit indexed images, the high nibble of the copied byte is used as the
                // palette index.
                return bitmapSource.Palette.Colors[pixels[0]>>4];
            }
            if (bitmapSource.Format == PixelFormats.Indexed8)
            {
                var pixels = new byte[1];
                var stride = (bitmapSource.PixelWidth*bitmapSource.Format.BitsPerPixel + 7)/8;
                bitmapSource.CopyPixels(new Int32Rect((int)position.X, (int)position.Y, 1, 1), pixels, stride, 0);
                // For 8-bit indexed images, the single copied byte is the palette index.
                return bitmapSource.Palette.Colors[pixels[0]];
            }
            {
                // The fallback reads a 32-bit BGRA byte layout; other formats are converted first.
                var source = bitmapSource;
                // Pbgra32 is read without conversion, so for that format the color bytes come back
                // premultiplied by alpha.
                if (source.Format != PixelFormats.Bgra32 && source.Format != PixelFormats.Pbgra32)
                    source = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
                var pixels = new byte[4];
                int stride = (source.PixelWidth * source.Format.BitsPerPixel + 7) / 8;
                source.CopyPixels(new Int32Rect((int)position.X, (int)position.Y, 1, 1), pixels, stride, 0);
                // Bytes arrive in B, G, R, A order, so index 3 is alpha and index 0 is blue.
                return Color.FromArgb(pixels[3], pixels[2], pixels[1], pixels[0]);
            }
        }

        /// <summary>
        /// Captures a rectangular area by wrapping rect in a RectangleGeometry, which then also
        /// serves as the clip.
        /// </summary>
        public static BitmapSource Rasterize(FrameworkElement element, Rect rect, double dpiX = 96.0, double dpiY = 96.0)
        {
            return Rasterize(element, new RectangleGeometry(rect), dpiX, dpiY);
        }

        /// <summary>
        /// Renders the element, or the part inside geometry's bounds, into a frozen bitmap at the
        /// given DPI. Geometry acts as a clip, and an optional background is drawn underneath. A
        /// null element throws; an area that rounds to less than one pixel returns null.
        /// </summary>
        public static BitmapSource Rasterize(this FrameworkElement element, Geometry geometry = null, double dpiX = 96.0, double dpiY = 96.0, Brush background = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Keeps the previous value so that a nested call restores the outer capture's flag
            // instead of clearing it.
            bool wasRasterizing = _isRasterizing;
            _isRasterizing = true;

            var transform = element.RenderTransform;
            try
            {
                // Removes the element's own RenderTransform so the capture shows its untransformed
                // layout; the finally block puts it back.
                element.RenderTransform = null;
                FrameworkElementHelper.EnsureArrangeInfinity(element);

                // With no geometry, or an empty one, the whole RenderSize is captured. Otherwise
                // the geometry's bounding box is captured, and it may start away from the origin.
                Rect sourceRect = geometry == null || geometry.IsEmpty() ? new Rect(element.RenderSize) : geometry.Bounds;
                int width = (int)Math.Round(sourceRect.Width);
                int height = (int)Math.Round(sourceRect.Height);
                if (width < 1 || height < 1)
                    return null;

                RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, dpiX, dpiY, PixelFormats.Default);

                DrawingVisual visual = new DrawingVisual();

                // The absolute Viewbox selects sourceRect in the element's coordinates. Stretch
                // None with top-left alignment draws that area 1:1 at the origin.
                VisualBrush brush = new VisualBrush(element)
                {
                    AlignmentX = AlignmentX.Left,
                    AlignmentY = AlignmentY.Top,
                    Stretch = Stretch.None,
                    Viewbox = sourceRect,
                    ViewboxUnits = BrushMappingMode.Absolute
                };

                if (dpiX != 96.0 || dpiY != 96.0)
                {
                    // RenderTargetBitmap scales content by dpi / 96, so at 192 DPI a 100-unit-wide
                    // capture would cover 200 pixels. Scaling the visual by 96 / dpi keeps it
                    // within the 100 pixels allocated above.
                    visual.Transform = new ScaleTransform(96.0 / dpiX, 96.0 / dpiY);
                }

                using (DrawingContext c = visual.RenderOpen())
                {
                    if (geometry != null && geometry != Geometry.Empty)
                    {
                        if (sourceRect.X != 0.0 || sourceRect.Y != 0.0)
                        {
                            // The clip has to move with the content, which was shifted so that
                            // sourceRect's corner sits at the origin. Flattening yields a new
                            // PathGeometry, so its Transform can be set without touching the
                            // caller's geometry, which may be frozen or shared.
                            geometry = geometry.GetFlattenedPathGeometry();
                            geometry.Transform = new TranslateTransform(-sourceRect.X, -sourceRect.Y);
                        }

                        c.PushClip(geometry);
                    }

                    // The background is drawn first so the element paints over it; both are inside
                    // the clip.
                    if (background != null)
                    {
                        c.DrawRectangle(background, null, new Rect(sourceRect.Size));
                    }
                    c.DrawRectangle(brush, null, new Rect(sourceRect.Size));
                }

                bitmap.Render(visual);

                // Freezing lets the bitmap be used from other threads.
                bitmap.Freeze();

                return bitmap;
            }
            finally
            {
                // Runs on every exit, including the early null return and any exception.
                element.RenderTransform = transform;
                _isRasterizing = wasRasterizing;
            }
        }

        public static BitmapSource Rasterize(ElementBase element, Rect rect, double dpiX = 96.0, double dpiY = 96.0)
        {
            return Rasterize(element, new RectangleGeometry(rect), dpiX, dpiY);
        }

        public static BitmapSource Rasterize(ElementBase element, Geometry geometry = null, double dpiX = 96.0, double dpiY = 96.0, Brush background = null)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Brackets the capture of element.Output between MakeIsRasterizing(true) and
            // MakeIsRasterizing(false).
            element.MakeIsRasterizing(true);

            var source = Rasterize(element.Output, geometry, dpiX, dpiY, background);

            element.MakeIsRasterizing(false);
            return source;
        }

        public static BitmapFrame RotateAndFlipFromInternalExifMetadata(this BitmapFrame bitmapFrame, double addedAngle = 0
                                                                        , Size? desiredSize = null)
        {
            // Reads the orientation through Helper.GetExifOrientation and applies it with
            // RotateFlipScale. With no BitmapMetadata or no orientation value, the frame comes
            // back unchanged and addedAngle and desiredSize are not applied.
            if (bitmapFrame.Metadata != null && bitmapFrame.Metadata is BitmapMetadata)
            {
                var metadata = bitmapFrame.Metadata as BitmapMetadata;
                var orientationCode = Helper.GetExifOrientation(metadata);

                if (orientationCode != null)
                {
                    return RotateFlipScale(bitmapFrame, orientationCode.Value, addedAngle, desiredSize);
                }
            }

            return bitmapFrame;
        }

        public static BitmapSource RotateFlipScale(BitmapSource image, ExifOrientation orientation, double addedAngle = 0,
                                                   Size? desiredSize = null,
                                                   Stretch stretch = Stretch.Uniform,
                                                   StretchDirection strechDirection = StretchDirection.DownOnly)
        {
            // A null image returns null. Normal orientation with no added angle and no size
            // returns the same instance, not a copy.
            if (image == null)
                return null;

            if (orientation == ExifOrientation.Normal && addedAngle == 0 && desiredSize == null)
                return image;

            // Children apply in order: scale first, then rotation, then mirror. TransformedBitmap
            // supports only scales and rotations in 90-degree steps.
            var transformGroup = new TransformGroup();

            if (desiredSize != null)
            {
                Size viewbox = new Size(image.PixelWidth, image.PixelHeight);
                // Helper.ComputeScaleFactor yields x and y factors for the pixel size. A pair of
                // exactly 1 adds no scale.
                Size destination = Helper.ComputeScaleFactor(desiredSize.Value, viewbox, stretch, strechDirection);

                if (destination.Width != 1 || destination.Height != 1)
                {
                    transformGroup.Children.Add(new ScaleTransform(destination.Width, destination.Height));
                }
            }

            var rTransform = ConvertToRotateTransform(orientation, addedAngle);
            if (rTransform != null)
                transformGroup.Children.Add(rTransform);

            // Rotated180FlipY gets a vertical mirror, while NormalFlipY and the FlipX rotations
            // get a horizontal mirror, applied after any rotation.
            switch (orientation)
            {
                case ExifOrientation.Rotated180FlipY:
                    transformGroup.Children.Add(new ScaleTransform(1, -1, 0.5, 0.5));
                    break;
                case ExifOrientation.NormalFlipY:
                case ExifOrientation.RotatedLeftFlipX:
                case ExifOrientation.RotatedRightFlipX:
                    transformGroup.Children.Add(new ScaleTransform(-1, 1, 0.5, 0.5));
                    break;
                default:
                    break;
            }

            return new TransformedBitmap(image, transformGroup);
        }

        public static BitmapFrame RotateFlipScale(this BitmapFrame bitmapFrame, ExifOrientation orientation, double addedAngle = 0,
                                                  Size? desiredSize = null)
        {
            if (bitmapFrame == null)
                return bitmapFrame;

            if (orientation == ExifOrientation.Normal && addedAngle == 0 && desiredSize == null)
                return bitmapFrame;

            // Rebuilds a BitmapFrame so the original metadata and color contexts carry over to the
            // transformed image.
            BitmapSource image = RotateFlipScale((BitmapSource)bitmapFrame, orientation, addedAngle, desiredSize);

            // Create a new BitmapFrame from this
            var metadata = (BitmapMetadata)bitmapFrame.Metadata;
            // The embedded thumbnail is made from the original frame with CreateThumbnail's Normal
            // orientation, not from the rotated image.
            BitmapSource thumbnail = CreateThumbnail(bitmapFrame);

            return BitmapFrame.Create(image, thumbnail, metadata, bitmapFrame.ColorContexts);
        }

        /// <summary>
        /// Scales a Bitmap
        /// </summary>
        /// <param name="source"></param>
        /// <param name="desiredSize"></param>
        /// <param name="orientation"></param>
        public static BitmapSource ScaleBitmapSource(BitmapSource source, Size desiredSize, ExifOrientation orientation = ExifOrientation.Normal)
        {
            // Passes no added rotation and relies on RotateFlipScale's Uniform stretch and
            // DownOnly direction defaults.
            return RotateFlipScale(source, orientation, 0, desiredSize);
        }

        public static void SaveBitmapSourceToFile(BitmapSource bitmapSource, string fileName)
        {
            // FileMode.Create overwrites any existing file, and the content is always PNG whatever
            // the extension.
            using (var fileStream = new FileStream(fileName, FileMode.Create))
            {
                SerializePng(bitmapSource, fileStream);
            }
        }

        public static void SerializePng(BitmapSource bitmapSource, Stream stream)
        {
            var pngBitmapEncoder = new PngBitmapEncoder();
            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            // The stream is left open; the caller owns it and must dispose it.
            pngBitmapEncoder.Save(stream);
        }

        /// <summary>
        /// Truncates a bitmapSource to visible pixels
        /// </summary>
        /// <param name="bitmapSource"></param>
        public static BitmapSource TruncateToVisiblePixels(BitmapSource bitmapSource)
        {
            var format = bitmapSource.Format;

            // Converting to Pbgra32 lets each pixel be read as one int. A fully transparent
            // premultiplied pixel is all zeros, so any nonzero int counts as visible.
            if (format != PixelFormats.Pbgra32)
            {
                bitmapSource = new FormatConvertedBitmap(bitmapSource, PixelFormats.Pbgra32, null, 0);
            }

            var width = bitmapSource.PixelWidth;
            var height = bitmapSource.PixelHeight;
            var stride = width * 4;

            // Holds one row at a time, filled by CopyPixels with a stride of width × 4 bytes.
            var rawPixels = new int[width];

            // The minimums start past the last index and the maximums at 0, so minX still equal to
            // width after the scan means no visible pixel was found.
            var minX = width;
            var minY = height;

            var maxX = 0;
            var maxY = 0;

            //horizontal
            for (var y = 0; y < height; y++)
            {
                bitmapSource.CopyPixels(new Int32Rect(0, y, width, 1), rawPixels, stride, 0);

                for (var x = 0; x < width; x++)
                {
                    if (rawPixels[x] != 0)
                    {
                        minX = Math.Min(minX, x);
                        minY = Math.Min(minY, y);
                        maxX = Math.Max(maxX, x);
                        maxY = Math.Max(maxY, y);
                    }
                }
            }

            // Example: a 10 × 10 image with visible pixels only at (2, 3) and (5, 7) gives X 2, Y
            // 3, width 4 and height 5.
            var rect = new Int32Rect(minX, minY, maxX + 1 - minX, maxY + 1 - minY);

            // When the visible box covers the whole image, the Pbgra32 version is returned
            // uncropped. This can be a converted copy rather than the input.
            if (minX == 0 && minY == 0 && maxX == width - 1 && maxY == height - 1)
                return bitmapSource;

            // A fully transparent image returns null.
            if (minX != width)
                return new CroppedBitmap(bitmapSource, rect);
            return null;
        }
    }
}
