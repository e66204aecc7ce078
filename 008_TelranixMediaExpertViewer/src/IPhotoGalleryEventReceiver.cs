using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Viewer
{
    /// <summary>Told by PhotoGallery (from its worker threads) how the gallery and its photos change.</summary>
    public interface IPhotoGalleryEventReceiver
    {
        void OnCountChanged(int count);

        /// <summary>The photo's full image was loaded, or dropped when image is null.</summary>
        void OnPhotoOriginChanged(Photo photo, BitmapSource image);

        void OnPhotoThumbnailObtained(Photo photo);

        void OnPhotoLoadDone();
    }
}
