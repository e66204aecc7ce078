using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Viewer
{
    /// <summary>
    /// One photo of the gallery: its thumbnail, the full image while it is cached (the origin), the
    /// view state the viewer restores, and its neighbours in the gallery order. The loading
    /// reference is the cache thread's weight for loading it next (negative: to be dropped).
    /// </summary>
    public class Photo : IDisposable, INotifyPropertyChanged
    {
        private readonly object _locker;
        private BitmapSource _origin;
        private BitmapSource _thumbnail;
        private int _loadingReference;
        private Photo _next;
        private Photo _previous;

        public Photo(object locker)
        {
            _locker = locker ?? new object();
            Zoom = 1.0;
            Stretch = PhotoZoomModes.None;
            ExifOrientation = ExifOrientation.Normal;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Filename { get; set; }
        public long Id { get; set; }
        public int Rating { get; set; }
        public bool CanRotate { get; set; }
        public PhotoGallery Gallery { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool OpenFailed { get; set; }
        public bool Printing { get; set; }
        public ExifOrientation ExifOrientation { get; set; }

        public double Angle { get; set; }
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
        public double Zoom { get; set; }
        public PhotoZoomModes Stretch { get; set; }

        public BitmapSource Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                _thumbnail = value;
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("Thumbnail"));
            }
        }

        /// <summary>Whether the photo comes from an online source, as its cached entry says.</summary>
        public bool Online
        {
            get
            {
                if (Gallery == null || Gallery.PhotoService == null)
                    return false;
                var cached = Gallery.PhotoService.GetPhoto(Filename, Id);
                return cached != null && cached.IsOnline;
            }
        }

        /// <summary>The rotation the EXIF orientation asks for on top of the user's angle.</summary>
        public double AngleFix
        {
            get
            {
                switch (ExifOrientation)
                {
                    case ExifOrientation.Rotated180:
                    case ExifOrientation.Rotated180FlipY:
                        return 180.0;
                    case ExifOrientation.RotatedLeft:
                    case ExifOrientation.RotatedLeftFlipX:
                        return 90.0;
                    case ExifOrientation.RotatedRight:
                    case ExifOrientation.RotatedRightFlipX:
                        return 270.0;
                }
                return 0.0;
            }
        }

        public bool IsFlipX
        {
            get { return ExifOrientation == ExifOrientation.RotatedLeftFlipX || ExifOrientation == ExifOrientation.RotatedRightFlipX; }
        }

        public bool IsFlipY
        {
            get { return ExifOrientation == ExifOrientation.NormalFlipY || ExifOrientation == ExifOrientation.Rotated180FlipY; }
        }

        public Photo GetNext()
        {
            return _next;
        }

        public Photo GetPrevious()
        {
            return _previous;
        }

        public void SetNext(Photo photo)
        {
            _next = photo;
        }

        public void SetPrevious(Photo photo)
        {
            _previous = photo;
        }

        public int GetLoadingRefercence()
        {
            lock (_locker)
                return _loadingReference;
        }

        public void SetLoadingRefercence(int value)
        {
            lock (_locker)
                _loadingReference = value;
        }

        public bool IsLoaded()
        {
            return _origin != null;
        }

        /// <summary>The full image when it is cached, else the thumbnail.</summary>
        public BitmapSource GetOrigin()
        {
            return _origin ?? Thumbnail;
        }

        /// <summary>Caches the full image; null drops it.</summary>
        public void SetOrigin(BitmapSource image)
        {
            _origin = image;
        }

        /// <summary>Asks the gallery's cache thread to load this photo and its neighbours.</summary>
        public void LoadCache()
        {
            if (Gallery != null)
                Gallery.ObtainPhoto(this);
        }

        public void Dispose()
        {
            _origin = null;
            _thumbnail = null;
            _next = null;
            _previous = null;
        }
    }
}
