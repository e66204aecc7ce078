using System;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Telranix.Core.Helpers;

namespace Telranix.Core
{
    public class OnlineFileSystemThumbnail : FileSystemThumbnail
    {
        private Uri _uri;

        public OnlineFileSystemThumbnail(Uri uri)
        {
            _uri = uri;
        }

        public override ImageSource GetThumbnail(int longEdge)
        {
            return RetrieveImage(_uri);
        }

        /// <summary>
        /// An image of the packaged data archive is handed on at once; else the load is queued on the
        /// shared Thumbnails queue, so the callback runs when the image is loaded; longEdge is ignored
        /// in both methods.
        /// </summary>
        public override void GetThumbnailAsync(int longEdge, Action<ImageSource> callback)
        {
            var archived = RetrieveArchivedImage(_uri);
            if (archived != null)
            {
                callback(archived);
                return;
            }
            AsyncObjectLoader.Current.GetOrCreateQueue("Thumbnails").LoadImageAsync(_uri, i => callback(i));
        }
    }
}
