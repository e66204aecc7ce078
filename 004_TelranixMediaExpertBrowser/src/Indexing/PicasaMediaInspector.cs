/*
 * Inspects and edits photos held in a Picasa web album, filling in the hooks of the MediaInspector
 * base. OnProcessMedia connects through the media source, looks up the photo entry from Media.Uri
 * and wraps it in a PhotoAccessor. The other overrides then read or change that shared entry.
 * Metadata reads, renames, rotations and writebacks push changes with Update calls and keep the
 * returned entry. OnSave uploads the output stream asynchronously, blocks until it completes, then
 * refreshes Media.Uri and Media.Filepath from the result.
 */
using System;
using System.Text;
using System.Threading;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Photos;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser.Indexing
{
    internal sealed class PicasaMediaInspector : MediaInspector
    {
        #region Fields

        /// <summary>
        /// The entry and its accessor are set in OnProcessMedia and replaced after each update or
        /// save, so later calls work on the server's latest copy.
        /// </summary>
        private PhotoAccessor _photoAccessor;
        private PicasaEntry _photoInfo;
        private PicasaService _picasaApi;
        private PicasaMediaSource _picasaMediaSource;
        /// <summary>
        /// Reused across writebacks to join keywords, and cleared after each use.
        /// </summary>
        private readonly StringBuilder _stringBuilder;

        #endregion

        #region Constructors

        internal PicasaMediaInspector()
        {
            _stringBuilder = new StringBuilder();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lists the user's albums and returns the id parsed from the edit URI of the first album
        /// whose title equals the name exactly; null if no title matches.
        /// </summary>
        private static string GetAlbumIdFromName(PicasaService api, string selectedFolderName)
        {
            var albumQuery = new AlbumQuery(PicasaQuery.CreatePicasaUri(api.GetUserId()));
            var albums = api.Query(albumQuery);
            string id = null;
            foreach (PicasaEntry album in albums.Entries)
            {
                if (album.Title.Text != selectedFolderName)
                    continue;
                id = PicasaHelper.GetAlbumId(album.EditUri.Content.Split('/'));
                break;
            }
            return id;
        }

        protected override DateTime GetTimeStamp()
        {
            return _photoInfo.Updated;
        }

        protected override void OnDelete()
        {
            _photoInfo.Delete();
        }

        public override void OnInitialize()
        {
            base.OnInitialize();
            // Requires the media source to be a PicasaMediaSource; any other type makes the cast
            // throw.
            _picasaMediaSource = (PicasaMediaSource)MediaSource;
        }

        protected override void OnInspectMetadata()
        {
            // A missing Exif make or model becomes an empty string rather than null.
            Media.CameraManufacturer = _photoInfo.Exif.Make == null ? string.Empty : _photoInfo.Exif.Make.Value;
            Media.CameraModel = _photoInfo.Exif.Model == null ? string.Empty : _photoInfo.Exif.Model.Value;
            Media.Comment = _photoInfo.Summary.Text;
            Media.Copyright = _photoInfo.Rights.Text;
            Media.DateTaken = _photoAccessor.GetDateTaken();
            Media.Filename = _photoInfo.GetFilename();
            Media.FileSize = _photoAccessor.Size;
            Media.Modified = _photoInfo.Updated;
            Media.PixelHeight = _photoAccessor.Height;
            Media.PixelWidth = _photoAccessor.Width;
            Media.Title = _photoInfo.Title.Text;

            ReadKeywords();

            // Uses the third thumbnail the entry lists; the inspect flags are set only when that
            // image could be fetched, so a failed fetch leaves metadata not marked as done.
            var bitmapSource = BitmapSourceHelper.GetBitmapSource(_photoInfo.Media.Thumbnails[2].Url);
            if (bitmapSource != null)
            {
                MediaSource.ThumbnailDatabase.SaveThumbnail(Media, bitmapSource);
                Media.InspectData.MetadataDone = Media.InspectData.PersonRecognitionDone = true;
            }
        }

        protected override void OnLoad()
        {
            // Streams the full-size content URL into the input stream supplied by the load
            // arguments.
            BaseOnlineMediaSource.DownloadToStream(_photoInfo.Media.Content.Url, LoadActionArgs.InputStream);
        }

        protected override void OnProcessMedia()
        {
            // Without a connection API nothing is inspected.
            _picasaApi = _picasaMediaSource.GetConnection().Api;

            if (_picasaApi == null)
            {
                return;
            }

            // Media without a Uri skips the lookup and goes straight to DoInspect.
            if (!string.IsNullOrEmpty(Media.Uri))
            {
                _photoInfo = _picasaApi.GetEntry(Media.Uri);
                // A photo no longer found online is passed to DeleteLock and not inspected.
                if (_photoInfo == null)
                {
                    MediaSource.Medias.DeleteLock(Media);
                    return;
                }
                _photoAccessor = new PhotoAccessor(_photoInfo);
                // Inspection stops when DoDeleteAndRename returns false.
                if (!DoDeleteAndRename())
                {
                    return;
                }
            }
            DoInspect();
        }

        protected override void OnRename()
        {
            // Only the name without its extension goes into the title; the entry returned by the
            // server replaces the local one.
            _photoInfo.Title.Text = FileHelper.GetFilenameWithoutExtensionNoChecks(RenameActionArgs.NewName);
            _photoInfo = _picasaApi.Update(_photoInfo);
        }

        protected override bool OnRotate()
        {
            var angle = RotateActionArgs.Angle;
            // Negative angles are mapped into the positive range before being sent as the rotation
            // value, so -90 becomes 270.
            if (angle < 0)
            {
                angle += 360;
            }
            _photoInfo.SetPhotoExtensionValue("rotation", angle.ToString());
            _photoInfo = _picasaApi.Update(_photoInfo);

            return true;
        }

        protected override SaveResult OnSave()
        {
            var filename = Media.Filename;
            var path = Media.Filepath[0];

            // Filepath[0] is backslash-separated and its second segment is the album name, e.g.
            // "owner\Holidays" gives "Holidays"; this matches the author\title form written at the
            // end of this method.
            var splitPath = path.Split('\\');
            var albumName = splitPath[1];

            var mediaFileSource = new MediaFileSource(SaveActionArgs.OutputStream, filename, "image/jpeg");
            var asyncToken = new PicasaAsyncToken
            {
                Cancellation = SaveActionArgs.Cancellation,
                PicasaApi = _picasaApi
            };
            // The lock is needed for Monitor.Wait, which releases it and blocks until the token is
            // pulsed, so the result is read only after the asynchronous insert or update has
            // finished.
            lock (asyncToken)
            {
                // Save-as inserts a new photo into the named album; a plain save replaces the
                // media of the existing entry, pointing its edit URI at the entry's media URI.
                if (SaveActionArgs.IsSaveAs)
                {
                    var selectedAlbumId = GetAlbumIdFromName(_picasaApi, albumName);

                    var uri = new Uri(PicasaQuery.CreatePicasaUri(_picasaApi.GetUserId(), selectedAlbumId));
                    PhotoEntry photo = new PhotoEntry { MediaSource = mediaFileSource }; 
                    photo.Title = new AtomTextConstruct(AtomTextConstructElementType.Title, filename);

                    _picasaApi.InsertAsync(uri, photo, asyncToken);

                    // Provisional path, replaced below by the owner-qualified album when the save
                    // succeeds.
                    Media.Filepath = new string[] { albumName };
                }
                else
                {
                    var selectedAlbumId = GetAlbumIdFromName(_picasaApi, albumName);
                    var userId = _picasaApi.GetUserId();

                    var photo = _picasaApi.GetEntry(userId, selectedAlbumId, Media.Uri);
                    photo.MediaSource = mediaFileSource;
                    photo.EditUri = new AtomUri(new Uri(photo.MediaUri.Content));

                    _picasaApi.UpdateAsync(photo, asyncToken);
                }

                Monitor.Wait(asyncToken);
            }

            var args = asyncToken.CompletedEventArgs;

            SaveActionArgs.Error = args.Error == null ? null : args.Error.Message;

            // Any error, cancellation, missing entry or missing feed URI reports the save as
            // reverted, leaving Media.Uri unchanged.
            if (args.Error != null || args.Entry == null || args.Entry.FeedUri == null || args.Cancelled)
            {
                return SaveResult.Reverted;
            }

            _photoInfo = (PicasaEntry)args.Entry;

            _photoAccessor = new PhotoAccessor(_photoInfo);
            

            // Finds the album holding the saved photo to rebuild Filepath as author name,
            // backslash, album title; it stays empty when no album feed URI contains the album id.
            var albumQuery = new AlbumQuery(PicasaQuery.CreatePicasaUri(asyncToken.PicasaApi.Credentials.Username));
            var albums = asyncToken.PicasaApi.Query(albumQuery);

            var album = string.Empty;
            foreach (var entry in albums.Entries)
            {
                if (entry.FeedUri.Contains(_photoAccessor.AlbumId))
                {
                    album = entry.Authors[0].Name + '\\' + entry.Title.Text;
                    break;
                }
            }

            // The stored Uri drops the query string so GetEntry can match it later.
            Media.Uri = args.Entry.FeedUri.Split('?')[0];
            Media.Filepath = new[] { album };

            return SaveResult.Completed;
        }

        protected override bool OnWriteback()
        {
            //Exif picture taken date time
            var ticksSince1990 = Media.DateTaken.ToUniversalTime();
            // Converts the capture time to whole milliseconds since the Unix epoch, the unit
            // GetDateTaken reads; 1.5007 seconds past the epoch in UTC gives 1500.
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            var ticksSince1970 = ticksSince1990 - epoch;
            var timestamp = Math.Floor(ticksSince1970.TotalMilliseconds);
            _photoInfo.SetPhotoExtensionValue("timestamp", timestamp.ToString());

            //Comments
            _photoInfo.Summary.Text = Media.Comment;

            //Camera manufacturer and model
            _photoInfo.Exif.Make = string.IsNullOrEmpty(Media.CameraManufacturer)
                                        ? null
                                        : new Google.GData.Extensions.Exif.ExifMake(Media.CameraManufacturer);

            // As with the make, an empty model removes the Exif element instead of storing an
            // empty string.
            _photoInfo.Exif.Model = string.IsNullOrEmpty(Media.CameraModel)
                                        ? null
                                        : new Google.GData.Extensions.Exif.ExifModel(Media.CameraModel);

            //Data modified
            _photoInfo.Published = DateTime.Now;

            //Copyright
            _photoInfo.Rights.Text = Media.Copyright;

            //Title
            _photoInfo.Title.Text = Media.Title;

            //Keywords
            var keywords = Media.KeywordData.Keywords;
            // Keywords are written as one comma-separated list that skips null tags, so tags A and
            // B give "A,B"; with no keyword list, the existing element's value is cleared.
            if (keywords != null)
            {
                foreach (KeywordTag tag in keywords)
                {
                    if (tag == null) continue;
                    _stringBuilder.Append(tag.Word);
                    _stringBuilder.Append(',');
                }

                if (_stringBuilder.Length > 0)
                    _stringBuilder.Length -= 1; // Remove last , if any

                if (_photoInfo.Media.Keywords == null)
                    _photoInfo.Media.Keywords = new Google.GData.Extensions.MediaRss.MediaKeywords();
                _photoInfo.Media.Keywords.Value = _stringBuilder.ToString();
                // Reset so the next writeback starts from an empty builder.
                _stringBuilder.Length = 0;
            }
            else
            {
                if (_photoInfo.Media.Keywords != null)
                    _photoInfo.Media.Keywords.Value = null;
            }
            

            //Save
            _photoInfo = (PicasaEntry) _photoInfo.Update();
            return true;
        }

        private void ReadKeywords()
        {
            var keywordElement = _photoInfo.Media.Keywords;
            var keywordsString = keywordElement == null ? null : keywordElement.Value;
            // The comma-separated keyword string is split back into tags; an absent or empty value
            // leaves Media with no keyword list.
            Media.KeywordData.Keywords = string.IsNullOrEmpty(keywordsString) ? null : KeywordTagService.GetOrCreateKeywords(keywordsString.Split(','));
        }

        #endregion
    }
}
