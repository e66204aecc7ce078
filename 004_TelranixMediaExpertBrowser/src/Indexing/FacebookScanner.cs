/*
 * Scans the current user's Facebook albums on a background thread and brings the media source's
 * collection in line with what the Graph API returns. The constructor loads the album list, limits
 * the scan to checked albums when any are checked, and starts the worker thread. The worker calls
 * ResetIsScanFlagLock, fetches each album's photos and adds or updates Media entries, then deletes
 * every entry still not flagged as scanned and invokes the completion callback. Dispose sets a
 * volatile flag that the loops poll and waits briefly for the thread.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Threading;
using Facebook;

namespace Telranix.MediaExpert.Browser.Indexing
{
    internal sealed class FacebookScanner : IDisposable
    {
        /// <summary>
        /// Null when no album is checked, which means every album is scanned; otherwise holds the
        /// ids of the checked albums.
        /// </summary>
        private readonly List<string> _albumsToScan;
        private readonly Action _completed;
        private readonly FacebookClient _facebookApp;

        /// <summary>
        /// Volatile so the worker thread sees the flag set by Dispose without taking a lock.
        /// </summary>
        private volatile bool _isDisposed;

        private readonly FacebookMediaSource _mediaSource;
        /// <summary>
        /// Album paths already scanned, compared ignoring case, so two albums whose paths differ
        /// only in case are scanned once.
        /// </summary>
        private readonly HashSet<string> _scannedAlbums;

        private readonly Thread _thread;
        private readonly dynamic _user;

        internal FacebookScanner(FacebookMediaSource mediaSource, Action completed)
        {
            _completed = completed;
            _scannedAlbums = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            _mediaSource = mediaSource;
            _facebookApp = _mediaSource.ConnectionContext.FacebookApp;
            _user = _mediaSource.ConnectionContext.User;

            // Without a client or user, no thread starts, _completed is never invoked and _thread
            // stays null, so Dispose skips the join.
            if (_facebookApp == null || _user == null)
                return;

            _mediaSource.ConnectionContext.GetAlbums(false);
            // any is true when the album list is null or no album is checked; _albumsToScan then
            // stays null.
            bool any = _mediaSource.ConnectionContext.Albums == null || !_mediaSource.ConnectionContext.Albums.Any(a => a.IsChecked);
            _albumsToScan = !any ? _mediaSource.ConnectionContext.Albums.Where(a => a.IsChecked).Select(a => a.Id).ToList() : null;

            _thread = new Thread(ScanWorker)
                          {
                              IsBackground = true,
                              Name = "FacebookScanner",
                              Priority = ThreadPriority.BelowNormal
                          };
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;
            // Waits at most one second, so the thread can outlive Dispose; as a background thread
            // it does not keep the process alive.
            if (_thread != null)
                _thread.Join(1000);
        }

        #endregion

        private void RemoveUnscannedPhotos()
        {
            if (_isDisposed)
                return;
            lock (_mediaSource.Medias)
            {
                // ToArray takes a snapshot so Delete can change the collection during the loop; a
                // disposal mid-loop leaves the remaining unscanned entries in place.
                foreach (Media m in _mediaSource.Medias.Values.ToArray())
                {
                    if (!m.SourceData.IsScanned)
                    {
                        if (_isDisposed)
                            return;
                        _mediaSource.Medias.Delete(m);
                        _mediaSource.InspectorQueue.Enqueue(m);
                    }
                }
            }
        }

        private void ScanAlbum(string albumId, string albumPath)
        {
            dynamic query = new ExpandoObject();
            // A single request is made, so at most the first 10000 photos of an album are read.
            query.limit = 10000;
            query.offset = 0;

            dynamic albumInfo = _facebookApp.Get(string.Format("/{0}/photos", albumId), query);

            if (_isDisposed)
                return;

            bool isAlbumEmpty = true;

            lock (_mediaSource.Medias)
            {
                foreach (dynamic photoWrapper in albumInfo.data)
                {
                    isAlbumEmpty = false;
                    if (_isDisposed)
                        return;
                    dynamic photoId = photoWrapper.id;
                    Media media;
                    bool isNewMedia = false;
                    if (!_mediaSource.Medias.TryGetValue(photoId, out media))
                    {
                        isNewMedia = true;
                        media = _mediaSource.CreateNewMedia(photoId);
                        _mediaSource.Medias.Add(photoId, media);
                    }
                    dynamic photoName = FacebookMediaSource.GetPhotoName(photoWrapper);
                    // A photo counts as moved unless its path is exactly the one element
                    // albumPath, e.g. Filepath {"Ann\Trip"} with albumPath "Ann\Trip" is unmoved.
                    bool photoMoved = isNewMedia || media.Filepath == null || media.Filepath.Length != 1 || media.Filepath[0] != albumPath;
                    dynamic photoChanged = (photoMoved || media.Filename != photoName);
                    media.Filename = photoName;
                    media.Filepath = new[] { albumPath };
                    // Photos uploaded by anyone other than the current user are read-only.
                    media.IsReadOnly = photoWrapper.from.id != _user.id;
                    media.SourceData.IsScanned = true;
                    // Changed photos are always queued and invalidated; unchanged ones are queued
                    // only if EnqueueIfNeeded decides so from updated_time.
                    if (photoChanged)
                    {
                        _mediaSource.InspectorQueue.Enqueue(media);
                        _mediaSource.InvalidateMedia(media);
                    }
                    else
                        _mediaSource.InspectorQueue.EnqueueIfNeeded(media, DateTime.Parse(photoWrapper.updated_time), media.IsReadOnly);
                }
            }

            // An empty album is shown as a placeholder media at its path; EmptyFolderMediasPath
            // makes sure it is invalidated once, and it is marked deleted and dropped once the
            // album has photos again.
            if (isAlbumEmpty)
            {
                Media emptyAlbumMedia = Media.CreateEmpty(albumPath, _mediaSource, albumPath);
                if (!_mediaSource.EmptyFolderMediasPath.Contains(albumPath))
                {
                    _mediaSource.EmptyFolderMediasPath.Add(albumPath);
                    _mediaSource.InvalidateMedia(emptyAlbumMedia);
                }
            }
            else if (_mediaSource.EmptyFolderMediasPath.Contains(albumPath))
            {
                Media emptyAlbumMedia = Media.CreateEmpty(albumPath, _mediaSource, albumPath);
                emptyAlbumMedia.SourceData.IsDeleted = true;
                _mediaSource.InvalidateMedia(emptyAlbumMedia);
                _mediaSource.EmptyFolderMediasPath.Remove(albumPath);
            }
        }

        private void ScanAlbums(dynamic user)
        {
            // The current user's albums are requested through the "me" alias instead of an id.
            dynamic userId = user == _user ? "me" : user.id;
            dynamic result = _facebookApp.Get(string.Format("/{0}/albums", userId));
            // A user named "Ann" with album "Trip" gives the path "Ann\Trip".
            dynamic userPath = user.name + '\\';
            foreach (dynamic album in result.data)
            {
                if (_isDisposed)
                    return;
                string path = userPath + album.name;
                dynamic albumId = album.id;
                if (_albumsToScan != null && _albumsToScan.Count > 0 && !_albumsToScan.Any(id => id == albumId))
                    continue;
                if (album.type != "friends_walls")
                {
                    if (_scannedAlbums.Add(path))
                        ScanAlbum(albumId, path);
                }
            }
        }

        private void ScanWorker()
        {
            _mediaSource.Medias.ResetIsScanFlagLock();
            try
            {
                ScanAlbums(_user);

                // Reached only if scanning raised no exception, so after an API or network error
                // no media are deleted on the basis of a partial scan.
                RemoveUnscannedPhotos();
            }
            catch (FacebookApiException)
            {
            }
            catch (WebException)
            {
            }

            // Runs after a completed scan, a swallowed Facebook or web error, or a scan cut short
            // by disposal; any other exception skips it.
            if (_completed != null)
                _completed();
        }
    }
}
