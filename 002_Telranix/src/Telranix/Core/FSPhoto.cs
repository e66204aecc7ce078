/*
 * Supplies one photo as raw bytes, a bitmap, a thumbnail and its pixel size. The photo comes from
 * one of three sources: a path or URL, a byte array held in memory, or a collection of prepared
 * sizes. Paths under the content root are first looked up in the local zip data file through
 * ZipHelper, with a network download as the fallback. The pixel size is measured lazily, once, and
 * kept in fields. Decoding and scaling for the path and byte sources go through BitmapHelper.
 */
using System;
using System.IO;
using System.Linq;
using Telranix.Core.Helpers;
using System.Windows.Media.Imaging;

namespace Telranix.Core
{
    public class FSPhoto : Asset
    {
        /// <summary>
        /// −1 marks the size as not yet measured; EnsureSize replaces it, and the sizes constructor
        /// sets it up front.
        /// </summary>
        private int _originalWidth = -1;
        private int _originalHeight;
        private PhotoSizeCollection _sizes;
        private byte[] _data;
        private string _path;

        public FSPhoto(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            _path = path;
        }

        /// <summary>
        /// With this constructor _path stays null, and the methods check _data before they use
        /// _path.
        /// </summary>
        public FSPhoto(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            _data = data;
        }

        public FSPhoto(PhotoSizeCollection sizes)
        {

            if (sizes == null)
                throw new ArgumentNullException("sizes");

            if (sizes.Count == 0)
                throw new ArgumentOutOfRangeException("sizes");

            _sizes = sizes;
            // The last entry supplies both the path and the reported pixel size, so EnsureSize
            // never measures in this case.
            _path = sizes.Last().Url;
            _originalWidth = sizes.Last().Width;
            _originalHeight = sizes.Last().Height;
        }

        public byte[] GetData()
        {
            if (_data != null)
                return _data;

            // The part after UriRoot is the entry name inside the zip data file; an exception or a
            // null lookup falls through to the download.
            if (_path.StartsWith(UriRoot))
            {
                try
                {
                    byte[] data = ZipHelper.GetInstance(ZipHelper.DataFileName).GetBytes(_path.Substring(UriRoot.Length));
                    if (data != null)
                        return data;
                }
                catch (Exception)
                {
                    //not there
                }
            }
            System.Net.WebClient loader = new System.Net.WebClient();

            try
            {
                // Any download error yields null instead of an exception.
                return loader.DownloadData(new Uri(_path));
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The callback runs synchronously, before this method returns, when the bytes are held or
        /// found in the zip. Otherwise it runs later from the WebClient completion event and
        /// receives null on error.
        /// </summary>
        public void GetDataAsync(Action<byte[]> callback)
        {
            if (_data != null)
            {
                callback(_data);
                return;
            }
            if (_path.StartsWith(UriRoot))
            {
                try
                {
                    byte[] data = ZipHelper.GetInstance(ZipHelper.DataFileName).GetBytes(_path.Substring(UriRoot.Length));
                    if (data != null)
                    {
                        callback(data);
                        return;
                    }
                }
                catch (Exception)
                {
                    //not there
                }
            }
            System.Net.WebClient loader = new System.Net.WebClient();

            loader.DownloadDataCompleted += new System.Net.DownloadDataCompletedEventHandler(client_DownloadDataCompleted);
            // The callback travels as the UserState token so the shared completion handler knows
            // whom to call.
            loader.DownloadDataAsync(new Uri(_path), callback);
        }

        private void client_DownloadDataCompleted(object sender, System.Net.DownloadDataCompletedEventArgs e)
        {
            System.Net.WebClient loader = sender as System.Net.WebClient;
            // A new delegate over the same instance and method compares equal to the one added in
            // GetDataAsync, so this detaches it.
            loader.DownloadDataCompleted -= new System.Net.DownloadDataCompletedEventHandler(client_DownloadDataCompleted);

            if (e.Error != null)
            {
                ((Action<byte[]>)e.UserState).Invoke(null);
            }
            else
            {
                ((Action<byte[]>)e.UserState).Invoke(e.Result);
            }
        }


        /// <summary>
        /// With sizes, picks a prepared rendition instead of scaling. Otherwise BitmapHelper
        /// decodes the bytes or the path to the requested long edge. isAsync false makes a
        /// URL-loaded image finish loading before it is returned.
        /// </summary>
        public BitmapSource GetImage(int maxLongEdge, bool isAsync = true)
        {
            if (_sizes != null)
            {
                // find the size whose long edge is closest to our maximum long edge
                PhotoSize best = _sizes[0];
                int bestCurrentLongEdge = Math.Max(_sizes[0].Width, _sizes[0].Height);
                // Example: long edges 100, 400 and 1600 with maxLongEdge 500 give differences 400,
                // 100 and −1100, so the 400 entry wins; the strict less-than keeps the earlier
                // entry on a tie.
                int bestDiff = maxLongEdge - bestCurrentLongEdge;
                for (int i = 1; i < _sizes.Count; i++)
                {
                    int currentLongEdge = Math.Max(_sizes[i].Width, _sizes[i].Height);
                    int diff = maxLongEdge - currentLongEdge;
                    if (Math.Abs(diff) < Math.Abs(bestDiff))
                    {
                        best = _sizes[i];
                        bestDiff = diff;
                    }
                }

                // use the size chosen
                if (best.Url.StartsWith(UriRoot))
                {
                    try
                    {
                        // A null lookup makes the MemoryStream constructor throw, and the catch
                        // turns that into the URL fallback below.
                        byte[] data = ZipHelper.GetInstance(ZipHelper.DataFileName).GetBytes(best.Url.Substring(UriRoot.Length));
                        using (MemoryStream stream = new MemoryStream(data))
                        {
                            BitmapImage imageSource = new BitmapImage();
                            
                            imageSource.BeginInit();
                            // OnLoad makes EndInit read the whole stream, so the image stays valid
                            // after the using block disposes the MemoryStream.
                            imageSource.CacheOption = BitmapCacheOption.OnLoad;
                            imageSource.StreamSource = stream;
                            imageSource.EndInit();
                            return imageSource;
                        }
                    }
                    catch (Exception)
                    {
                        //not there
                    }
                }
                BitmapImage imageSourceU = new BitmapImage();
                imageSourceU.BeginInit();
                // Without OnLoad the bitmap may go on loading after EndInit returns, which is what
                // isAsync true allows.
                if(!isAsync)
                    imageSourceU.CacheOption = BitmapCacheOption.OnLoad;
                imageSourceU.UriSource = new Uri(best.Url);
                imageSourceU.EndInit();
                return imageSourceU;
            }
            else
            {
                if (_data != null)
                {
                    using (MemoryStream stream = new MemoryStream(_data))
                    {
                        return BitmapHelper.GetImage(stream, maxLongEdge, isAsync);
                    }
                }
                else
                {
                    return BitmapHelper.GetImage(new Uri(_path), maxLongEdge, isAsync);
                }
            }
        }

        public BitmapSource GetThumbnail(int maxLongEdge = 100)
        {
            // With sizes, the thumbnail is the closest prepared rendition, loaded asynchronously.
            if (_sizes != null)
                return GetImage(maxLongEdge);
            if (_data != null)
            {
                using (MemoryStream stream = new MemoryStream(_data))
                {
                    return BitmapHelper.GetThumbnail(stream, maxLongEdge);
                }
            }
            else
            {
                return BitmapHelper.GetThumbnail(new Uri(_path), maxLongEdge);
            }
        }

        public PhotoSizeCollection Sizes
        {
            get { return _sizes; }
        }

        public int PixelWidth
        {
            get
            {
                EnsureSize();
                return _originalWidth;
            }
        }

        public int PixelHeight
        {
            get
            {
                EnsureSize();
                return _originalHeight;
            }
        }

        /// <summary>
        /// Measures only while _originalWidth is −1, and any measurement replaces that value; a
        /// failed measurement stores 0×0, which is then returned without a retry.
        /// </summary>
        private void EnsureSize()
        {
            if (_originalWidth == -1)
            {
                if (_data != null)
                {
                    using (MemoryStream stream = new MemoryStream(_data))
                    {
                        // The out arguments write straight into the fields.
                        if (!BitmapHelper.TryGetPixelSize(stream, out _originalWidth, out _originalHeight))
                        {
                            _originalWidth = 0;
                            _originalHeight = 0;
                        }
                    }
                }
                else
                {
                    if (!BitmapHelper.TryGetPixelSize(new System.Uri(_path), out _originalWidth, out _originalHeight))
                    {
                        _originalWidth = 0;
                        _originalHeight = 0;
                    }
                }
            }
        }
    }

}
