using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    /// <summary>
    /// A thumbnail with the metadata and the full pixel size of the image it was read from.
    /// </summary>
    public class FileTypeThumbnailMetadataResult
    {
        public FileTypeThumbnailMetadataResult(BitmapSource thumbnail, BitmapMetadata metadata, int pixelWidth, int pixelHeight, bool isPreviewOnly)
        {
            Thumbnail = thumbnail;
            Metadata = metadata;
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            IsPreviewOnly = isPreviewOnly;
        }

        public BitmapSource Thumbnail { get; private set; }

        public BitmapMetadata Metadata { get; private set; }

        public int PixelWidth { get; private set; }

        public int PixelHeight { get; private set; }

        public bool IsPreviewOnly { get; private set; }
    }
}
