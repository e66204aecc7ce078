using System.Windows;
using System.Windows.Controls;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Shows a cached bitmap (BitmapCached) as an element of the document, at the bitmap's size.
    /// </summary>
    public sealed class VirtualImage : Image
    {
        private BitmapCached _bitmapCached;

        public VirtualImage()
        {
            Stretch = System.Windows.Media.Stretch.Fill;
        }

        public BitmapCached BitmapCached
        {
            get { return _bitmapCached; }
            set
            {
                _bitmapCached = value;
                Source = value == null ? null : value.Bitmap;
                EnsureBindings();
            }
        }

        /// <summary>
        /// Set while the element is rasterized (for an effect or a save).
        /// </summary>
        public bool IsRasterizing { get; set; }

        /// <summary>
        /// Gives the image the bitmap's size where no size was set.
        /// </summary>
        public void EnsureBindings()
        {
            var bitmap = _bitmapCached;
            if (bitmap == null)
                return;
            if (ReadLocalValue(WidthProperty) == DependencyProperty.UnsetValue)
                Width = bitmap.Width;
            if (ReadLocalValue(HeightProperty) == DependencyProperty.UnsetValue)
                Height = bitmap.Height;
        }
    }
}
