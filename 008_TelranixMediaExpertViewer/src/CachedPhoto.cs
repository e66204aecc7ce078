using System.Windows.Media.Imaging;

namespace Telranix.MediaExpert.Viewer
{
    /// <summary>
    /// What the photo service knows of a photo before the viewer builds it: its file or id, rating,
    /// thumbnail and size, and whether it must be downloaded first.
    /// </summary>
    public class CachedPhoto
    {
        public string Filename { get; set; }
        public long Id { get; set; }
        public int Rating { get; set; }
        public bool CanRotate { get; set; }
        public bool IsOnline { get; set; }
        public BitmapSource Thumbnail { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
