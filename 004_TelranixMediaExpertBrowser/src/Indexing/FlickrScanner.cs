/*
 * Syncs a media source's stored Flickr media with the authenticated user's photos on a background
 * STA thread started by the constructor. The worker first loads existing media into a record map
 * keyed by photo id and marks each one unscanned. It then pages through the user's photosets and
 * the photos in no set, marking each photo it sees as scanned and collecting its directories.
 * Last, under a lock on the media collection, it adds new media, deletes unseen ones, and updates
 * paths and read-only flags. Dispose sets a volatile flag that is polled between calls, then waits
 * up to one second for the thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using FlickrNet;

namespace Telranix.MediaExpert.Browser.Indexing
{
	internal sealed class FlickrScanner : IDisposable
	{
		private readonly List<string> _albumsToScan;
		private readonly Action _completed;
		private readonly Flickr _flickrApi;
		private volatile Boolean _isDisposed;
		private readonly FlickrMediaSource _mediaSource;
		private readonly FoundUser _user;
		private readonly Thread _thread;
		private readonly Dictionary<string, Record> _scanRecord;

		internal FlickrScanner(FlickrMediaSource mediaSource, Action completed)
		{
			_completed = completed;
			_mediaSource = mediaSource;
			_flickrApi = mediaSource.ConnectionContext.FlickrApi;
			_scanRecord = new Dictionary<string, Record>(StringComparer.OrdinalIgnoreCase);

			_user = mediaSource.ConnectionContext.User;
			// Without an API client or user no thread starts, so the completed callback is not
			// invoked.
			if (_flickrApi == null || _user == null) return;

			mediaSource.ConnectionContext.GetAlbums(false);
			Boolean hasNoAlbumsChecked = mediaSource.ConnectionContext.Albums == null || !mediaSource.ConnectionContext.Albums.Any(a => a.IsChecked);
			// A null list means every photoset is scanned.
			_albumsToScan = hasNoAlbumsChecked ? null : mediaSource.ConnectionContext.Albums.Where(a => a.IsChecked).Select(a => a.Id).ToList();

			_thread = new Thread(ScanWorker) { IsBackground = true, Name = "FlickrScanner", Priority = ThreadPriority.BelowNormal };
			_thread.SetApartmentState(ApartmentState.STA);
			_thread.Start();
		}

		/// <summary>
		/// A photo found in several sets keeps one record with one path per set, e.g. sets "Trips"
		/// and "Family" for user bob give ["bob\Trips", "bob\Family"].
		/// </summary>
		private void CreateOrUpdateRecord(Photo photo, String photosetDirectory)
		{
			Record record;
			if (!_scanRecord.TryGetValue(photo.PhotoId, out record))
			{
				Media media = _mediaSource.CreateNewMedia(photo.WebUrl);
				media.Filename = FlickrHelper.GetFilename(photo);
				record = new Record { Media = media, IsNewMedia = true };
				_scanRecord.Add(photo.PhotoId, record);
			}

			record.Filepaths.Add(photosetDirectory);
			record.Media.SourceData.IsScanned = true;
		}

		private void CreatePhotoSyncQueue()
		{
			QueuePhotosAuthenticatedUser();
		}

		public void Dispose()
		{
			if (_isDisposed) return;
			_isDisposed = true;
			if (_thread != null) _thread.Join(1000);
		}

		/// <summary>
		/// Add requires each media's photo id to be distinct; a duplicate throws before the try in
		/// ScanWorker.
		/// </summary>
		private void FillScanRecord()
		{
			lock (_mediaSource.Medias)
			{
				foreach (Media media in _mediaSource.Medias.Values)
				{
					_scanRecord.Add(FlickrHelper.GetPhotoId(media.Uri), new Record { Media = media });
					media.SourceData.IsScanned = false;
				}
			}
		}

		private void QueuePhotosAuthenticatedUser()
		{
			PhotosetCollection photosets = _flickrApi.PhotosetsGetList();
			if (_isDisposed) return;

			QueuePhotosetsUser(photosets, _user.UserName);
			if (_isDisposed) return;

			QueuePhotosGetNotInSet();
		}

		private void QueuePhotosGetNotInSet()
		{
			PhotoCollection photoCollection = _flickrApi.PhotosGetNotInSet();
			if (photoCollection.Count == 0 || _isDisposed) return;

			String directory = _user.UserName;
			// The first page comes from the call above; later pages reuse its page size, so Pages
			// = 3 fetches pages 1, 2 and 3.
			for (int page = 1; ; page++)
			{
				if (page > 1) photoCollection = _flickrApi.PhotosGetNotInSet(page, photoCollection.PerPage);
				foreach (Photo photo in photoCollection)
				{
					if (_isDisposed) return;
					CreateOrUpdateRecord(photo, directory);
				}
				if (page >= photoCollection.Pages || _isDisposed) break;
			}
		}

		private void QueuePhotosetsUser(IEnumerable<Photoset> photosets, String username)
		{
			foreach (Photoset photoset in photosets)
			{
				String sid = photoset.PhotosetId;
				// An empty or null filter lets every set through.
				if (_albumsToScan == null || _albumsToScan.Count <= 0 || _albumsToScan.Any(id => id == sid))
				{
					// The owner's own sets go under "user\Title"; other users' sets go under the
					// Contacts resource, then the user name.
					String path = StringComparer.OrdinalIgnoreCase.Equals(_user.UserName, username)
										? username + '\\' + photoset.Title
										: (Properties.Resources.Contacts + '\\' + username + '\\' + photoset.Title);

					PhotosetPhotoCollection photos = _flickrApi.PhotosetsGetPhotos(photoset.PhotosetId);
					for (int page = 1; ; page++)
					{
						if (page > 1) photos = _flickrApi.PhotosetsGetPhotos(photoset.PhotosetId, page, photos.PerPage);
						foreach (Photo photo in photos)
						{
							if (_isDisposed) return;
							CreateOrUpdateRecord(photo, path);
						}
						if (page >= photos.Pages || _isDisposed) break;
					}
				}
			}
		}

		private void ScanWorker()
		{
			// Runs before fetching, so any stored photo that is not met again keeps IsScanned
			// false and is deleted below.
			FillScanRecord();

			try
			{
				{
					CreatePhotoSyncQueue();
					if (_isDisposed) return;

					String[] emptyStringArray = new String[0];


					String username = _user.UserName;
					lock (_mediaSource.Medias)
					{
						foreach (Record record in _scanRecord.Values)
						{
							if (_isDisposed) return;

							Media media = record.Media;

							// Paths are sorted so the comparison ignores the order in which the
							// sets were fetched.
							var filepaths = record.Filepaths.OrderBy(k => k).ToArray();
							Boolean propertiesChanged = record.IsNewMedia ||
														!filepaths.SequenceEqual(media.Filepath ?? emptyStringArray);

							media.Filepath = filepaths;
							// Read-only when any path lacks the user's name, e.g.
							// "Contacts\alice\Set" for user bob.
							media.IsReadOnly = record.Filepaths.Any(d => d.IndexOf(username, StringComparison.OrdinalIgnoreCase) == -1);

							if (record.IsNewMedia)
							{
								_mediaSource.Medias.Add(media.Uri, media);
							}
							else if (!media.SourceData.IsScanned)
							{
								_mediaSource.Medias.Delete(media);
							}

							// Deleted media are not invalidated, because their IsScanned flag is
							// still false.
							if (propertiesChanged && media.SourceData.IsScanned)
							{
								_mediaSource.InvalidateMedia(media);
							}

							// Every record is queued, including media that were just deleted.
							_mediaSource.InspectorQueue.Enqueue(media);
						}
					}
				}
			}
			catch (FlickrException) { }
			catch (System.Net.WebException) { }

			if (_completed != null) _completed();

		}

		private class Record
		{
			/// <summary>
			/// False for records loaded from the existing media, true for photos first met in this
			/// scan.
			/// </summary>
			internal bool IsNewMedia;
			internal Media Media;
			internal readonly List<string> Filepaths = new List<string>();
		}
	}
}
