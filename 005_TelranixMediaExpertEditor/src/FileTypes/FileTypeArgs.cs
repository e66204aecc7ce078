using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    /// <summary>
    /// A loaded (or to be saved) image and its metadata; Document opens it in the editor.
    /// </summary>
    public class FileTypeArgs
    {
        private Document _document;

        public FileTypeArgs(BitmapSource bitmapSource, BitmapMetadata bitmapMetadata)
        {
            BitmapSource = bitmapSource;
            BitmapMetadata = bitmapMetadata;
        }

        public BitmapSource BitmapSource { get; private set; }

        public BitmapMetadata BitmapMetadata { get; private set; }

        /// <summary>
        /// The editor document of the image, made on first use; pictures above
        /// EditorSettings.MaxMegaPixel are scaled down (see IsDocumentResized).
        /// </summary>
        public Document Document
        {
            get { return _document ?? (_document = Document.Create(BitmapSource, BitmapMetadata)); }
        }

        public bool IsDocumentResized
        {
            get
            {
                return Helper.ComputeScaleFactorFromMaxMegaPixel(new Size(BitmapSource.PixelWidth, BitmapSource.PixelHeight),
                                                                 EditorSettings.Current.MaxMegaPixel) != 1.0d;
            }
        }
    }
}
