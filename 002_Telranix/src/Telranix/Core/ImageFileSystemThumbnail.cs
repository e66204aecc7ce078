/*
 * Wraps a ready-made ImageSource. Both methods return it unchanged and ignore longEdge, and the
 * async method calls back before returning.
 */
using System;
using System.Windows.Media;

namespace Telranix.Core
{
    public class ImageFileSystemThumbnail : FileSystemThumbnail
    {
        private ImageSource _uri;

        public ImageFileSystemThumbnail(ImageSource uri)
        {
            _uri = uri;
        }

        public override ImageSource GetThumbnail(int longEdge)
        {
            return _uri;
        }

        public override void GetThumbnailAsync(int longEdge, Action<ImageSource> callback)
        {
            callback(_uri);
        }
    }
}
