/*
 * Base class for thumbnail sources, with helpers that resolve an online image address to the best
 * available copy. RetrieveImage tries the packaged data archive first, then a file under the
 * application's base directory, and last the online address itself. Both lookups use the address
 * text with the ContentUrl setting removed as the relative name.
 */
#region

using System;
using System.IO;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.Core.Helpers;

#endregion

namespace Telranix.Core
{
    public abstract class FileSystemThumbnail
    {
        protected static string UriRoot { get { return Properties.Settings.Default.ContentUrl; } }

        public abstract ImageSource GetThumbnail(int longEdge);

        public abstract void GetThumbnailAsync(int longEdge, Action<ImageSource> callback);

        protected Uri LocalUri(Uri onlineUri)
        {
            // Every occurrence of UriRoot is removed, not only a leading one; for example, UriRoot
            // followed by "img/a.png" becomes "img/a.png".
            string file = onlineUri.ToString().Replace(UriRoot, "");
            string uri = AppDomain.CurrentDomain.BaseDirectory + "AldeTro/Data/" + file;
            return new Uri(uri, UriKind.RelativeOrAbsolute);
        }

        protected BitmapImage RetrieveImage(Uri onlineUri)
        {
            var archived = RetrieveArchivedImage(onlineUri);
            if (archived != null)
                return archived;

            var localUri = LocalUri(onlineUri);
            if (File.Exists(localUri.LocalPath))
                return new BitmapImage(localUri);

            return new BitmapImage(onlineUri);
        }

        /// <summary>The image of the packaged data archive under the address's path below UriRoot, else null.</summary>
        protected BitmapImage RetrieveArchivedImage(Uri onlineUri)
        {
            // Any failure while opening or reading the archive, including a decoded image that is
            // not a BitmapImage, is swallowed and yields null, so the caller falls back.
            try
            {
                var file = onlineUri.ToString().Replace(UriRoot, "");
                var zip = ZipHelper.GetInstance(ZipHelper.DataFileName);
                if (zip != null)
                {
                    var content = zip.GetBytes(file);
                    if (content != null)
                        return (BitmapImage)BitmapHelper.GetImageFromBytes(content);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
