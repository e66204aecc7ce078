/*
 * Scans a Picasa account on a background thread and brings the media source's collection in line
 * with it. The constructor refreshes the album list, works out whether every album or only the
 * checked ones are scanned, and starts the worker. The worker clears the scan flags, queues
 * matching albums from the user's album feed, and scans each album's photos into Medias. Changed
 * entries are queued for inspection, and empty albums become placeholder folders. Media not seen
 * in the run are then retired and the completion callback runs; Dispose sets a volatile flag that
 * the worker checks between entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Google.GData.Client;
using Google.GData.Extensions;
using Google.GData.Photos;

namespace Telranix.MediaExpert.Browser.Indexing
{
	/// <summary>
	///   Specifies a <see cref="IDisposable" /> object that scans the Picasa user profile
	///   for photos and associates them with <see cref="Media" /> objects.
	/// </summary>
	internal sealed class PicasaScanner : IDisposable
    {
        /// <summary>
        /// Null means a full scan; otherwise it holds the ids of checked albums.
        /// </summary>
        private readonly List<string> _albumsToScan;
        private readonly Action _completed;
        /// <summary>
        /// Album directories already scanned in this run, compared ignoring case, so a directory
        /// reached twice is scanned once.
        /// </summary>
        private readonly HashSet<string> _scannedAlbums;
        private readonly PicasaMediaSource _mediaSource;
        private readonly PicasaService _picasaApi;
        private readonly PicasaSetting _settings;
        /// <summary>
        /// Filled and drained only on the worker thread, so it needs no lock.
        /// </summary>
        private readonly Queue<PicasaEntry> _workerQueue;
        private readonly Thread _thread;
        /// <summary>
        /// Volatile, so the worker sees the write made by Dispose on another thread.
        /// </summary>
        private volatile bool _isDisposed;
        /// <summary>
        /// Picasa Scanner
        /// </summary>
        /// <param name="mediaSource">Picasa Media Source object</param>
        /// <param name="completed">System Action</param>
        internal PicasaScanner(PicasaMediaSource mediaSource,Action completed)
		{
			_completed = completed;
			_scannedAlbums = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			_mediaSource = mediaSource;
			_picasaApi = mediaSource.ConnectionContext.PicasaApi;
			_settings = mediaSource.ConnectionContext.Settings;
			_workerQueue = new Queue<PicasaEntry>();

			// Without an API no worker thread is started.
			if (_picasaApi == null) return;

		    _mediaSource.ConnectionContext.GetAlbums(false);
		    // With albums A checked and B unchecked, this gives a subset scan with _albumsToScan =
		    // [A.Id]; with nothing checked every album is queued.
		    bool isFullScan = _mediaSource.ConnectionContext.Albums == null || !_mediaSource.ConnectionContext.Albums.Any(a => a.IsChecked);
		    _albumsToScan = !isFullScan ? _mediaSource.ConnectionContext.Albums.Where(a => a.IsChecked).Select(a => a.Id).ToList() : null;
			// As a background thread it does not keep the process alive, and it runs at
			// below-normal priority.
			_thread = new Thread(ScanWorker) { IsBackground = true, Name = "PicasaScanner", Priority = ThreadPriority.BelowNormal };
			_thread.SetApartmentState(ApartmentState.STA);
			_thread.Start();
		}

        /// <summary>
        /// Scans the Picasa photo packages.
        /// </summary>
        private void CreatePhotoSyncQueue()
        {
            QueueAlbums(PicasaQuery.CreatePicasaUri(_picasaApi.Credentials.Username));
        }

		/// <summary>
		///   Cancels the scanning.
		/// </summary>
		public void Dispose()
		{
			if (_isDisposed) return;

			_isDisposed = true;

			if (_thread != null)
			{
				// Waits at most 1000 ms; if the worker is still busy, it stops at its next flag
				// check.
				_thread.Join(1000);
			}
		}

		/// <summary>
		///   Enqueues the albums of the feed given its URI.
		/// </summary>
		/// <param name="uri"> The feed URI. </param>
        private void QueueAlbums(string uri)
		{

            var query = new AlbumQuery(uri);
            var feed = _picasaApi.Query(query);


            foreach (PicasaEntry entry in feed.Entries)
            {
                if (_isDisposed) return;
                string[] splits = entry.Id.Uri.ToString().Split(new[] { '/' });
                var albumId = splits.LastOrDefault();

                // An album is queued in full-scan mode, or when its id is among the selected ids;
                // an empty list also admits every album.
                if (_albumsToScan == null
                    || _albumsToScan.Count <= 0
                    || _albumsToScan.Any(id => id == albumId))
                {
                    _workerQueue.Enqueue(entry);
                }
            }
		}

        /// <summary>
        /// Retires media the current run did not mark as scanned. The snapshot taken with ToArray
        /// lets entries be removed from Medias during the loop.
        /// </summary>
        private void RemoveUnscannedPhotos()
		{
            if (_isDisposed) return;

			lock (_mediaSource.Medias)
			{
				foreach (Media media in _mediaSource.Medias.Values.ToArray())
				{
					if (!media.SourceData.IsScanned && !media.SourceData.IsDeleted)
					{
                        // A disposal part-way through leaves the media already processed retired.
                        if (_isDisposed) return;

						media.SourceData.IsDeleted = true;
						_mediaSource.Medias.Remove(media.Uri);
                        _mediaSource.InspectorQueue.Enqueue(media);
					}
				}
			}
		}

        private void ScanAlbum(PicasaEntry entry)
        {
            var accessor = new AlbumAccessor(entry);
            string albumAccess = accessor.Access;
            string userId = PicasaHelper.GetUserId(_picasaApi);
            // The user's own albums are admitted when the settings allow their access level;
            // albums whose feed URI lacks the user id are admitted only when ScanContacts is set.
            bool canAccess = (_settings.CanAccess(albumAccess) && entry.FeedUri.Contains(userId));
            if (!canAccess)
                canAccess = (_settings.ScanContacts && !entry.FeedUri.Contains(userId));
            if (!canAccess)
                return;
            // Directories take the form "author\title"; albums of other users become
            // "Contacts\author\title", using the Contacts resource text.
            string albumDirectory = string.Concat(entry.Authors[0].Name, '\\', entry.Title.Text);
            if (!entry.FeedUri.Contains(userId))
                albumDirectory = string.Concat(Properties.Resources.Contacts, '\\', albumDirectory);
            if (_scannedAlbums.Contains(albumDirectory))
                return;
            ScanPhotos(entry, albumDirectory);
            return;
        }
		private void ScanPhotos(AtomEntry entry, string albumDirectory)
		{
			// The query string is dropped so the same album always maps to the same feed URI.
			string feedUri = entry.FeedUri.Split(new[] { '?' })[0];
			string[] albumPath = new[] {albumDirectory};
            string userId = PicasaHelper.GetUserId(_picasaApi);
            // Photos in albums that do not belong to the user are marked read-only.
            bool isReadOnly = !feedUri.Contains(userId);

			var query = new PhotoQuery(feedUri);
			PicasaFeed feed = _picasaApi.Query(query);
			bool isEmpty = true;

			lock (_mediaSource.Medias)
			{
				foreach (PicasaEntry photo in feed.Entries)
				{
                    if (_isDisposed)
                    {
                        return;
                    }
					isEmpty = false;
					bool newMedia = false;
					// Media are keyed by the photo's feed URI without its query string, matching
					// the key CreateNewMedia receives.
					string id = photo.FeedUri.Split(new[] {'?'})[0];
					Media media;
					if (!_mediaSource.Medias.TryGetValue(id, out media))
					{
						newMedia = true;
                        media = _mediaSource.CreateNewMedia(id);
						_mediaSource.Medias.Add(id, media);
					}
					string newFilename = PicasaHelper.GetFilename(photo);
                    // A media counts as changed if it is new, has moved to another album or has
                    // been renamed; unchanged media go to EnqueueIfNeeded with the photo's update
                    // time instead.
                    bool isChanged = (newMedia || media.Filepath == null || !media.Filepath.SequenceEqual(albumPath) || media.Filename != newFilename);
					media.Filename = newFilename;
					media.Filepath = albumPath;
					media.IsReadOnly = isReadOnly;
					// The scanned flag keeps this media out of RemoveUnscannedPhotos at the end of
					// the run.
					media.SourceData.IsScanned = true;
					if (isChanged)
					{
                        _mediaSource.InspectorQueue.Enqueue(media);
                        _mediaSource.InvalidateMedia(media);
					}
					else
                        _mediaSource.InspectorQueue.EnqueueIfNeeded(media, photo.Updated, isReadOnly);
				}
			}

			if (_isDisposed)
            {
                return;
            }

			// An album with no photos gets a placeholder folder, added only once.
			if (isEmpty)
			{
				var media = Media.CreateEmpty(albumDirectory, _mediaSource, albumDirectory);
                if (!_mediaSource.EmptyFolderMediasPath.Contains(albumDirectory))
                {
                    _mediaSource.EmptyFolderMediasPath.Add(albumDirectory);
                    _mediaSource.InvalidateMedia(media);
                }
			}
            else if (_mediaSource.EmptyFolderMediasPath.Contains(albumDirectory))
            {
                // An album that had a placeholder and now has photos invalidates a deleted media
                // with id -1, which removes the placeholder.
                var media = new Media(-1,_mediaSource, albumDirectory) { SourceData = { IsDeleted = true } };
                _mediaSource.InvalidateMedia(media);
                _mediaSource.EmptyFolderMediasPath.Remove(albumDirectory);
            }
			// Reached only if the run was not disposed, so an interrupted album is not recorded as
			// scanned.
			_scannedAlbums.Add(albumDirectory);
		}

        private void ScanWorker()
        {
            // Clears the scanned flags first, so RemoveUnscannedPhotos only keeps media confirmed
            // by this run.
            _mediaSource.Medias.ResetIsScanFlagLock();

            try
            {
                CreatePhotoSyncQueue();
                // Albums are scanned in feed order until the queue empties or Dispose is called.
                while (!_isDisposed && _workerQueue.Count > 0)
                {
                    PicasaEntry entry = _workerQueue.Dequeue();
                    ScanAlbum(entry);
                }
                RemoveUnscannedPhotos();
            }
            catch (LoggedException exc)
            {
            }
            catch (WebException)
            {
            }
            // The callback runs after a normal finish, after a caught LoggedException or
            // WebException, and after disposal.
            if (_completed != null)
            {
                _completed();
            }
        }
	}
}
