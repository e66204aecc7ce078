/*
 * Inspects, loads and uploads photos held in a Facebook account through the FacebookClient that
 * the media source's connection supplies. OnProcessMedia fetches the photo object for Media.Uri,
 * runs the base inspection, and then clears the cached photo and downloaded bytes so the next
 * media starts fresh. Metadata inspection reads times, name, size and a bitmap from the photo's
 * fields. Loading copies the photo bytes, which are downloaded once into a memory stream, to the
 * load output. Saving uses the client stored by OnProcessMedia to post the output bytes to the
 * album matching the media's first folder, then reads the new photo back to confirm it.
 */
using System;
using System.Net;
using System.Dynamic;
using System.IO;
using System.Windows;
using Telranix.MediaExpert.Browser.Helpers;
using Facebook;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// Media inspector for Facebook medias.
    /// </summary>
    internal sealed class FacebookMediaInspector : MediaInspector
    {
        #region Fields

        /// <summary>
        /// Scratch buffer shared by the download copy and the load copy, reading at most 4096 bytes
        /// per pass.
        /// </summary>
        private readonly byte[] _buffer;
        private FacebookClient _facebookApp;
        private FacebookMediaSource _facebookMediaSource;
        private dynamic _photo;
        /// <summary>
        /// Photo bytes cached after the first download and reset to null at the end of each
        /// OnProcessMedia.
        /// </summary>
        private MemoryStream _stream;

        #endregion // Fields

        #region Constructor

        internal FacebookMediaInspector()
        {
            _buffer = new byte[4096];
        }

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// Downloads the photo's source URL at most once per processed media, then rewinds to
        /// position 0 so each caller reads from the start.
        /// </summary>
        private Stream EnsureLoadStream()
        {
            if (_stream == null)
            {
                _stream = new MemoryStream();
                using (var webResponse = WebRequest.Create(_photo.source).GetResponse())
                using (var inputStream = webResponse.GetResponseStream())
                {
                    int srcLength;
                    while ((srcLength = inputStream.Read(_buffer, 0, _buffer.Length)) > 0)
                    {
                        _stream.Write(_buffer, 0, srcLength);
                    }
                }
            }
            _stream.Position = 0;
            return _stream;
        }

        /// <summary>
        /// Strips the online user name and surrounding backslashes from the folder name, so
        /// "user\Holidays" with user name "user" becomes "\Holidays" and then "Holidays". Returns
        /// the id of the first album whose name matches exactly, or null if none does.
        /// </summary>
        private string GetAlbumId(string selectedFolderName)
        {
            dynamic result = _facebookApp.Get("/me/albums");
            string displayName = string.Empty;
            BaseOnlineMediaSource mediaSource = MediaSource as BaseOnlineMediaSource;
            if (mediaSource != null)
            {
                displayName = mediaSource.OnlineUserName;
            }
            if (!string.IsNullOrEmpty(displayName))
            {
                selectedFolderName = selectedFolderName.Replace(displayName, "").Trim(new char[] { '\\' });
            }
            foreach (var obj in result.data)
            {
                string albumName = obj.name;
                if (albumName == selectedFolderName)
                {
                    return obj.id;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the MIME type under the registry key for the lowercased extension in
        /// HKEY_CLASSES_ROOT, falling back to the octet-stream default when there is no key or
        /// value.
        /// </summary>
        private static string GetContentType(string fileName)
        {
            //Initialize return value
            String returnValue = "application/octetstream";

            //Get file extension
            String ext = Path.GetExtension(fileName);

            //Check null and lowercase extension
            if (!String.IsNullOrEmpty(ext)) ext = ext.ToLower();

            //Get registry client
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext);

            //Get content type
            if (regKey != null && regKey.GetValue("Content Type") != null)
                returnValue = regKey.GetValue("Content Type").ToString();

            //Return content type
            return returnValue;
        }

        /// <summary>
        /// Uses the cached stream's length if the bytes are already downloaded; otherwise sends a
        /// HEAD request and returns Content-Length without fetching the body.
        /// </summary>
        private long GetFileSize()
        {
            if (_stream != null)
            {
                return _stream.Length;
            }
            dynamic webRequest = WebRequest.Create(_photo.source);
            webRequest.Method = "HEAD";
            using (var webResponse = webRequest.GetResponse())
            {
                return (webResponse != null ? webResponse.ContentLength : 0);
            }
        }


        protected override DateTime GetTimeStamp()
        {
            return DateTime.Parse(_photo.updated_time);
        }

        public override void OnInitialize()
        {
            base.OnInitialize();
            _facebookMediaSource = (FacebookMediaSource) MediaSource;
        }

        protected override void OnInspectMetadata()
        {
            Media.Modified = DateTime.Parse(_photo.updated_time);
            Media.Created = Media.DateTaken = DateTime.Parse(_photo.created_time);
            Media.Filename = FacebookMediaSource.GetPhotoName(_photo);
            Media.FileSize = GetFileSize();
            Media.Title = _photo.name;
            // When no bitmap can be obtained, returns before saving a thumbnail or setting the
            // done flags.
            var bitmapSource = BitmapSourceHelper.GetBitmapSource(_photo.source);
            if (bitmapSource == null)
            {
                return;
            }
            MediaSource.ThumbnailDatabase.SaveThumbnail(Media, bitmapSource);
            Media.PixelWidth = bitmapSource.PixelWidth;
            Media.PixelHeight = bitmapSource.PixelHeight;
            // Metadata and person recognition are both marked done together, as this inspector
            // does no separate recognition step.
            Media.InspectData.MetadataDone = Media.InspectData.PersonRecognitionDone = true;
        }

        protected override void OnLoad()
        {
            int inputLength;
            Stream inputStream = EnsureLoadStream();
            while ((inputLength = inputStream.Read(_buffer, 0, _buffer.Length)) > 0)
            {
                LoadActionArgs.InputStream.Write(_buffer, 0, inputLength);
            }
            // Signals the end of data to whoever reads the load stream.
            LoadActionArgs.InputStream.MarkAsCompleted();
        }

        protected override void OnProcessMedia()
        {
            // Without a connection API, the media is left uninspected.
            _facebookApp = _facebookMediaSource.GetConnection().Api;
            if (_facebookApp == null)
            {
                return;
            }
            try
            {
                if (!string.IsNullOrEmpty(Media.Uri))
                {
                    // Media with an empty Uri skip this fetch and are inspected with _photo left
                    // null by the previous finally block.
                    _photo = _facebookApp.Get("/" + Media.Uri);
                    // Force delete
                    if (_photo == null)
                    {
                        // A null photo means the id no longer resolves, so the media is removed
                        // via DeleteLock instead of being inspected.
                        MediaSource.Medias.DeleteLock(Media);
                        return;
                    }
                }
                DoInspect();
            }
            finally
            {
                // Cleared here so the next media neither reuses this photo nor its downloaded
                // bytes.
                _photo = null;
                _stream = null;
            }
        }

        protected override SaveResult OnSave()
        {
            // The target album comes from the first Filepath entry only.
            var albumId = GetAlbumId(Media.Filepath == null ? null : Media.Filepath[0]);

            // Reads the entire output stream into memory in a single call.
            var data = new byte[SaveActionArgs.OutputStream.Length];
            SaveActionArgs.OutputStream.Read(data, 0, data.Length);

            dynamic parameters = new ExpandoObject();
            parameters.access_token = _facebookApp.AccessToken;
            parameters.message = Path.GetFileNameWithoutExtension(Media.Filename);

            var mediaObject = new FacebookMediaObject
                              {
                                  FileName = Media.Filename,
                                  ContentType = GetContentType(Media.Filename),
                              };
            mediaObject.SetValue(data);
            parameters.source = mediaObject;

            // TRICKY: need to use this complicated dynamic expression
            var result = _facebookApp.Post(string.Format("/{0}/photos", albumId), parameters);

            // Re-reads the new photo by the returned id; only when it comes back is the Uri stored
            // and the save reported as completed.
            _photo = _facebookApp.Get("/" + result.id);

            if (_photo != null)
            {
                Media.Uri = result.id;
                return SaveResult.Completed;
            }
            return SaveResult.Reverted;
        }

        #endregion // Methods
    }
}
