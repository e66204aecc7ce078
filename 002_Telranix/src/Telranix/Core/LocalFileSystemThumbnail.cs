/*
 * Renders a thumbnail sized by longEdge from a path through BitmapHelper, and the path must form
 * an absolute Uri. The async method does the same work synchronously and calls back before
 * returning.
 */
using System;
using System.Windows.Media;

namespace Telranix.Core
{
    public class LocalFileSystemThumbnail : FileSystemThumbnail
    {
        private string _path;

        public LocalFileSystemThumbnail(string path)
        {
            _path = path;
        }

        public override ImageSource GetThumbnail(int longEdge)
        {
            return BitmapHelper.GetThumbnail(new Uri(_path), longEdge);
        }

        public override void GetThumbnailAsync(int longEdge, Action<ImageSource> callback)
        {
            callback(GetThumbnail(longEdge));
        }
    }
}
