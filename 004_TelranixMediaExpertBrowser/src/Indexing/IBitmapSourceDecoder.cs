using System.IO;
using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// Reads, rotates and writes back the image files of a FileMediaSource; the program hands in
    /// its implementation through MediaSourcesService.BitmapSourceDecoder.
    /// </summary>
    public interface IBitmapSourceDecoder
    {
        bool CanSave(string filename);

        bool CanWriteMetadata(string filename);

        BitmapSource ReadBitmap(string filename, Stream stream);

        BitmapSourceDecodeResult ReadThumbnailAndMetadata(string filename, Stream stream, bool usePreviewIfAvailable);

        void RotateBitmap(double angle, string filename, Stream stream);

        void WriteMetadata(string filename, Stream stream, Media media);
    }
}
