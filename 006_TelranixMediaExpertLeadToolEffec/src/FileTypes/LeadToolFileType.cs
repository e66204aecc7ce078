/*
 * Base class for the Leadtools-backed file types. It loads any stream the Leadtools codecs decode,
 * and subclasses add saving. Full loads and thumbnail loads both go through LoadInternal, which
 * decodes the image, converts it to a Pbgra32 writeable bitmap and, for thumbnails, shrinks large
 * images. The codec toolkit is started in the static constructor. The creating thread's dispatcher
 * is kept so subclasses can read settings owned by that thread from their save code.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System.IO;
    using System.Windows;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.FileTypes;
    using Telranix.MediaExpert.Editor.Helpers;
    using Leadtools;
    using Leadtools.Codecs;
    using Leadtools.Windows.Media;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Size = System.Windows.Size;
    using StretchDirection = System.Windows.Controls.StretchDirection;

    public class LeadToolFileType : FileType
    {
        static LeadToolFileType()
        {
            // Runs once, before the first instance is created, so subclasses can create
            // RasterCodecs without their own startup call.
            RasterCodecs.Startup();
        }

        /// <summary>
        /// Captured at construction, so it is the dispatcher of whichever thread created the file
        /// type.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

        /// <summary>
        /// The dispatcher of the thread that created this file type; subclasses read their save
        /// settings through it.
        /// </summary>
        protected System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return _dispatcher; }
        }

        private static FileTypeThumbnailMetadataResult LoadInternal(Stream stream, bool isForThumbnail)
        {
            try
            {
                using (var codecs = new RasterCodecs())
                using (var image = codecs.Load(stream, 0, CodecsLoadByteOrder.Bgr, 1, 1))
                {
                    var bitmap = (BitmapSource)RasterImageMediaConverter.ConvertFrom(image,
                                                                                     RasterImageMediaConverterFromFlags.Palette |
                                                                                     RasterImageMediaConverterFromFlags.Resolution);

                    // The source size is recorded before any thumbnail scaling, so the result
                    // reports the original dimensions even when the bitmap is shrunk.
                    var origWidth = bitmap.PixelWidth;
                    var origHeight = bitmap.PixelHeight;
                    if (isForThumbnail)
                    {
                        // Only images wider or taller than 256 pixels are scaled: a 300x100 image
                        // enters this branch, while a 200x200 image is kept at full size.
                        if (origWidth > 256 || origHeight > 256)
                        {
                            var box = new Size(256, 256);
                            var orgImgSize = new Size(bitmap.PixelWidth, bitmap.PixelHeight);
                            // The helper is given a 256 by 256 box with Uniform stretch and
                            // DownOnly direction, which asks for a shrink that keeps the aspect
                            // ratio.
                            var factorToScale = Helper.ComputeScaleFactor(box, orgImgSize, Stretch.Uniform, StretchDirection.DownOnly);
                            bitmap = new TransformedBitmap(bitmap, new ScaleTransform(factorToScale.Width, factorToScale.Height));
                        }
                    }

                    // The conversion is skipped when the format already matches, so every bitmap
                    // returned from here is Pbgra32.
                    if (bitmap.Format != PixelFormats.Pbgra32)
                    {
                        bitmap = new FormatConvertedBitmap(bitmap, PixelFormats.Pbgra32, null, 0);
                    }

                    // Copies the pixels of the converted or scaled source into a writable bitmap
                    // that does not depend on the image disposed at the end of the using block.
                    bitmap = new WriteableBitmap(bitmap);

                    return new FileTypeThumbnailMetadataResult(bitmap, null, origWidth, origHeight, false);
                }
            }
            catch (RasterException e)
            {
                // Decoding failures surface as FileFormatException, with the Leadtools exception
                // kept as the inner exception.
                throw new FileFormatException(e.Message, e);
            }
        }

        protected override FileTypeArgs OnLoad(Stream stream)
        {
            // A full load passes false, so the bitmap keeps its original size. The metadata is
            // null because LoadInternal never sets any.
            var result = LoadInternal(stream, false);

            return new FileTypeArgs(result.Thumbnail, result.Metadata);
        }

        protected override FileTypeThumbnailMetadataResult OnLoadThumbnailMetadata(Stream stream, bool usePreviewIfAvailable)
        {
            return LoadInternal(stream, true);
        }
    }
}
