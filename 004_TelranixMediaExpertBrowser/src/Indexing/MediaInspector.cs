using System;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser.Indexing
{
	abstract class MediaInspector
	{
		readonly CacheService _cacheService;

		volatile bool _isCancelled;

		bool _shouldRefreshUi;

		bool _shouldRemoveFromCache;

		DateTime? _timestamp;

		protected abstract DateTime GetTimeStamp();

		protected abstract void OnInspectMetadata();

		protected abstract void OnLoad();

		protected abstract void OnProcessMedia();

		protected abstract SaveResult OnSave();

		protected MediaInspector()
		{
			_cacheService = JobService.Current.CacheService;
			KeywordTagService = KeywordTagService.Current;
			PersonTagService = PersonTagService.Current;
		}

		void CopyWritebackOnMedia(WritebackActionArgs args)
		{
			Media.ApplicationName = args.ApplicationName;
			Media.CameraManufacturer = args.CameraManufacturer;
			Media.CameraModel = args.CameraModel;
			Media.Comment = args.Comment;
			Media.Copyright = args.Copyright;
			Media.DateTaken = args.DateTaken;
			Media.KeywordData.Keywords = args.Keywords;
			Media.PersonData.PersonPositions = args.PersonPositions;
			Media.Rating = args.Rating;
			Media.Subject = args.Subject;
			Media.Title = args.Title;
			HasWriteback = true;
		}

		protected bool DoDeleteAndRename()
		{
			if(DeleteActionArgs != null)
			{
				try
				{
					OnDelete();
					MediaSource.Medias.DeleteLock(Media);
				}
				catch(Exception ex)
				{
					DeleteActionArgs.Error = ex.Message;
				}
			}
			// A deleted media gets no rename and no inspection; false tells the caller to stop.
			if(Media.SourceData.IsDeleted)
			{
				return false;
			}
			if(RenameActionArgs != null)
			{
				try
				{
					OnRename();
					// After a rename the metadata is read again under the new file name.
					Media.InspectData.MetadataDone = false;
					_shouldRefreshUi = true;
				}
				catch(Exception ex)
				{
					RenameActionArgs.Error = ex.Message;
				}
			}
			return true;
		}

		protected bool DoInspect()
		{
			// A null timestamp means it is read from the file at the end, after any writes have
			// changed it.
			_timestamp = null;
			if(SaveActionArgs != null)
			{
				if(!DoSave())
				{
					return false;
				}
			}
			else
			{
				_timestamp = GetTimeStamp();
				// The file changed outside the application, so pending writeback is dropped and
				// metadata is read fresh.
				if(_timestamp.Value != Media.InspectData.TimeStamp)
				{
					HasWriteback = Media.InspectData.MetadataDone = Media.InspectData.PersonRecognitionDone = false;
					_shouldRemoveFromCache = true;
				}
				else if(RotateActionArgs != null && !Media.IsReadOnly && !DoRotate())
				{
					return false;
				}
			}
			// A failed writeback returns false so the caller rolls back the file.
			if(HasWriteback && !Media.IsReadOnly && !DoWriteback())
			{
				return false;
			}
			if(_shouldRemoveFromCache)
			{
				_cacheService.Remove(Media.Id.ToString());
			}
			if(LoadActionArgs != null)
			{
				DoLoad();
			}
			try
			{
				if(!Media.InspectData.MetadataDone)
				{
					OnInspectMetadata();
					_shouldRefreshUi = true;
				}
				else if(!Media.InspectData.PersonRecognitionDone)
				{
					OnRecognizePerson();
					_shouldRefreshUi = true;
				}
				if(!Media.InspectData.IsInspectCompleted)
				{
					InspectorQueue.Enqueue(Media);
				}
			}
			catch(NotSupportedException)
			{
				MediaInspectorQueue.ReportUnsupportedMedia(Media);
			}
			catch(System.IO.FileFormatException)
			{
				MediaInspectorQueue.ReportUnsupportedMedia(Media);
			}
			catch
			{
			}
			// The timestamp is stored last so it matches the file as left by any rotate, save or
			// writeback.
			Media.InspectData.TimeStamp = _timestamp ?? GetTimeStamp();
			return true;
		}

		void DoLoad()
		{
			try
			{
				OnLoad();
			}
			catch(Exception ex)
			{
				LoadActionArgs.Error = ex.Message;
			}
		}

		bool DoRotate()
		{
			try
			{
				if(!OnRotate())
				{
					return true;
				}
				_shouldRefreshUi = true;
				// Rotation rewrote the file, so the timestamp must be read again.
				_timestamp = null;
				_shouldRemoveFromCache = true;
				// Person tag positions that moved with the rotation have to be written back into
				// the file.
				if(PersonTagService.Rotate(Media, RotateActionArgs.Angle))
				{
					HasWriteback = true;
				}
				Media.InspectData.MetadataDone = Media.InspectData.PersonRecognitionDone = false;
			}
			catch(Exception ex)
			{
				RotateActionArgs.Error = ex.Message;
				return false;
			}
			return true;
		}

		bool DoSave()
		{
			SaveResult result;
			if(SaveActionArgs.Cancellation.IsCancellationRequested)
			{
				// A cancelled save counts as reverted: nothing was written.
				result = SaveResult.Reverted;
			}
			else
			{
				try
				{
					result = OnSave();
				}
				catch(Exception ex)
				{
					SaveActionArgs.Error = ex.Message;
					result = SaveResult.Corrupted;
				}
			}
			switch(result)
			{
				case SaveResult.Reverted:
				{
					if(SaveActionArgs.IsSaveAs)
					{
						// A Save As target that was never written, or was left half written, is
						// dropped as deleted.
						Media.SourceData.IsDeleted = true;
						return false;
					}
					break;
				}
				case SaveResult.Completed:
				{
					Media.SourceData.IsScanned = true;
					MediaSource.Medias.AddReplaceLock(Media);
					_shouldRefreshUi = true;
					_shouldRemoveFromCache = true;
					HasWriteback = false;
					SaveActionArgs.IsCompleted = true;
					Media.InspectData.MetadataDone = Media.InspectData.PersonRecognitionDone = false;
					break;
				}
				case SaveResult.Corrupted:
				{
					if(SaveActionArgs.IsSaveAs)
					{
						Media.SourceData.IsDeleted = true;
					}
					else
					{
						// An in-place save that failed leaves the file to be rolled back and
						// inspected again.
						InspectorQueue.Enqueue(Media);
					}
					return false;
				}
			}
			return true;
		}

		bool DoWriteback()
		{
			try
			{
				if(OnWriteback())
				{
					// Only a write that succeeded clears the flag; a false result keeps it so it
					// is retried.
					HasWriteback = false;
					_shouldRemoveFromCache = true;
					_timestamp = null;
					Media.InspectData.MetadataDone = false;
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		protected virtual void OnDelete()
		{
		}

		public virtual void OnDispose()
		{
			Database.Dispose();
		}

		public virtual void OnInitialize()
		{
			Database = new MediaDbReaderWriter();
		}

		protected virtual void OnRecognizePerson()
		{
			Media.InspectData.PersonRecognitionDone = true;
		}

		protected virtual void OnRename()
		{
		}

		protected virtual bool OnRotate()
		{
			return false;
		}

		protected virtual bool OnWriteback()
		{
			return true;
		}

		public bool ProcessMedia(Media media)
		{
			_shouldRemoveFromCache = _shouldRefreshUi = false;
			// LockState is set to 2 before any work; the CompareExchange at the end returns true
			// when another thread changed it in the meantime, so the media must be processed
			// again.
			System.Threading.Thread.VolatileWrite(ref media.InspectData.LockState, 2);
			Media = media;
			// Each pending action is taken atomically and cleared, so an action queued during this
			// run is kept for the next pass rather than lost.
			HasWriteback = System.Threading.Interlocked.Exchange(ref media.InspectData.Writeback, 0) != 0;
			DeleteActionArgs = System.Threading.Interlocked.Exchange(ref media.Actions.Delete, null);
			LoadActionArgs = System.Threading.Interlocked.Exchange(ref media.Actions.Load, null);
			RenameActionArgs = System.Threading.Interlocked.Exchange(ref media.Actions.Rename, null);
			RotateActionArgs = System.Threading.Interlocked.Exchange(ref media.Actions.Rotate, null);
			SaveActionArgs = System.Threading.Interlocked.Exchange(ref media.Actions.Save, null);
			var writebackArgs = System.Threading.Interlocked.Exchange(ref media.Actions.Writeback, null);
			if(writebackArgs != null)
			{
				CopyWritebackOnMedia(writebackArgs);
			}
			// While the queue is suspended, plain inspection is skipped, but any queued user
			// action still runs.
			if(!MediaInspectorQueue.IsSuspended || HasWriteback || DeleteActionArgs != null || LoadActionArgs != null || RenameActionArgs != null || RotateActionArgs != null || SaveActionArgs != null || writebackArgs != null)
			{
				if(!media.SourceData.IsDeleted)
				{
					try
					{
						OnProcessMedia();
					}
					catch
					{
					}
				}
				// IsDeleted is read again because OnProcessMedia may set it through a delete or a
				// reverted or corrupted Save As.
				if(media.SourceData.IsDeleted)
				{
					Database.Delete(Media);
					MediaSource.ThumbnailDatabase.DeleteThumbnail(media);
					RemoveCache();
					_shouldRefreshUi = true;
				}
				else
				{
					Database.Update(media);
				}
				// A writeback that did not complete is put back on the media so a later pass
				// retries it.
				if(HasWriteback)
				{
					System.Threading.Thread.VolatileWrite(ref Media.InspectData.Writeback, 1);
				}
				if(LoadActionArgs != null && LoadActionArgs.Completed != null)
				{
					LoadActionArgs.Completed();
				}
				if(RotateActionArgs != null && RotateActionArgs.Completed != null)
				{
					RotateActionArgs.Completed();
				}
				if(SaveActionArgs != null && SaveActionArgs.Completed != null)
				{
					SaveActionArgs.Completed();
				}
				if(_shouldRefreshUi)
				{
					MediaSource.InvalidateMedia(Media);
				}
			}
			// Returns true if LockState was changed from 2 during processing, which means the
			// media needs another pass.
			return System.Threading.Interlocked.CompareExchange(ref media.InspectData.LockState, 0, 2) != 2;
		}

		protected void RemoveCache()
		{
			_shouldRemoveFromCache = true;
		}

		protected MediaDbReaderWriter Database { get; private set; }

		protected DeleteActionArgs DeleteActionArgs { get; private set; }

		protected internal MediaInspectorQueue InspectorQueue { get; internal set; }

		protected internal bool IsCancelled
		{
			get
			{
				return _isCancelled;
			}
			internal set
			{
				_isCancelled = value;
			}
		}

		protected bool HasWriteback { get; private set; }

		protected KeywordTagService KeywordTagService { get; private set; }

		protected LoadActionArgs LoadActionArgs { get; private set; }

		protected Media Media { get; private set; }

		protected internal MediaSource MediaSource { get; internal set; }

		protected PersonTagService PersonTagService { get; private set; }

		protected RenameActionArgs RenameActionArgs { get; private set; }

		protected RotateActionArgs RotateActionArgs { get; private set; }

		protected SaveActionArgs SaveActionArgs { get; private set; }

		public enum SaveResult
		{
			Completed,
			Reverted,
			Corrupted
		}
	}
}
