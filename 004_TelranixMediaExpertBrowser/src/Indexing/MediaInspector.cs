/*
 * Inspects one media item at a time and runs the worker threads that feed it. ProcessMedia takes
 * the pending actions off a Media and lets the subclass's OnProcessMedia run DoDeleteAndRename and
 * DoInspect. It then writes the result to the database, fires completion callbacks and invalidates
 * the UI. DoInspect fixes the order: save, or change check and rotate, then writeback, cache
 * removal, load, and metadata or person inspection. MediaInspectorQueue gives each inspector its
 * own thread and local queue, and InspectData.LockState stops a media from being queued twice
 * while a request made during processing keeps it in the worker's batch.
 */
using System;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Helpers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Telranix.MediaExpert.Browser.Indexing
{
	abstract class MediaInspector
	{
		readonly CacheService _cacheService;

		/// <summary>
		/// Volatile because Worker.Cancel sets it from another thread.
		/// </summary>
		volatile bool _isCancelled;

		/// <summary>
		/// Set by any step that changes what the UI shows; ProcessMedia then invalidates the media.
		/// </summary>
		bool _shouldRefreshUi;

		/// <summary>
		/// Set when the cached data for the media is stale; DoInspect then removes it from the
		/// cache service.
		/// </summary>
		bool _shouldRemoveFromCache;

		/// <summary>
		/// Timestamp read before any write; it is null after a save, rotate or writeback, so
		/// DoInspect reads the new one at the end.
		/// </summary>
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

		/// <summary>
		/// Copies user-edited fields onto the media and sets HasWriteback, so DoInspect writes them
		/// to the file.
		/// </summary>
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
			// A failed delete only records the error; the deleted state checked below decides
			// whether inspection goes on.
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
			// Deleted media return false, so the caller opens no file for them.
			if(Media.SourceData.IsDeleted)
			{
				return false;
			}
			if(RenameActionArgs != null)
			{
				try
				{
					OnRename();
					// Cleared so the metadata is read again under the new name in DoInspect.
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

		/// <summary>
		/// Returns false only when a save, rotate or writeback fails, which makes
		/// FileMediaInspector roll the file back; inspection errors are reported or ignored and
		/// still give true.
		/// </summary>
		protected bool DoInspect()
		{
			_timestamp = null;
			// A save replaces the file, so the change check and the rotate are skipped for it.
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
				// A changed file drops any pending writeback and both done flags, so the edits are
				// not applied and everything is read afresh; a rotate runs only on an unchanged,
				// writable file.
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
			// Runs after a save or rotate, so the edits land on the final file content; a rotate
			// that moved person positions sets HasWriteback to store them.
			if(HasWriteback && !Media.IsReadOnly && !DoWriteback())
			{
				return false;
			}
			if(_shouldRemoveFromCache)
			{
				_cacheService.Remove(Media.Id.ToString());
			}
			// Load runs before metadata inspection; FileMediaInspector.OnLoad rewinds the stream
			// that the metadata read shares.
			if(LoadActionArgs != null)
			{
				DoLoad();
			}
			try
			{
				// One pass does either metadata or person recognition, not both; the media is
				// queued again until both are done.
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
					// During processing LockState is 2, so Enqueue only changes it to 1, and
					// ProcessMedia's result keeps the media in the worker's batch.
					InspectorQueue.Enqueue(Media);
				}
			}
			catch(NotSupportedException)
			{
				// Unsupported formats go to UnsupportedDetected listeners; any other exception is
				// ignored, and the timestamp is still recorded.
				MediaInspectorQueue.ReportUnsupportedMedia(Media);
			}
			catch(System.IO.FileFormatException)
			{
				MediaInspectorQueue.ReportUnsupportedMedia(Media);
			}
			catch
			{
			}
			// Stores the timestamp taken before writing, or a fresh one after a write, so the next
			// change check compares against the file as this pass left it.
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

		/// <summary>
		/// A false from OnRotate means nothing was rotated and is not a failure; an exception
		/// records the error and fails the inspection. After a rotate the cache is stale and the
		/// metadata is re-read, and a writeback stores any person positions PersonTagService moved.
		/// </summary>
		bool DoRotate()
		{
			try
			{
				if(!OnRotate())
				{
					return true;
				}
				_shouldRefreshUi = true;
				_timestamp = null;
				_shouldRemoveFromCache = true;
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

		/// <summary>
		/// A save cancelled before it starts counts as Reverted.
		/// </summary>
		bool DoSave()
		{
			SaveResult result;
			if(SaveActionArgs.Cancellation.IsCancellationRequested)
			{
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
				// For a save-as, Reverted means no file exists, so the media is marked deleted; a
				// plain save keeps the old file and inspection goes on.
				case SaveResult.Reverted:
				{
					if(SaveActionArgs.IsSaveAs)
					{
						Media.SourceData.IsDeleted = true;
						return false;
					}
					break;
				}
				// The new content is inspected from scratch, and the entry is added to or replaced
				// in the media collection.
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
				// A corrupted save-as is dropped as deleted and a plain save is queued for another
				// pass; both return false, so the file is rolled back.
				case SaveResult.Corrupted:
				{
					if(SaveActionArgs.IsSaveAs)
					{
						Media.SourceData.IsDeleted = true;
					}
					else
					{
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
				// True clears the pending writeback and forces the written metadata to be read
				// back; false keeps HasWriteback for a later attempt; an exception fails the
				// inspection.
				if(OnWriteback())
				{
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

		/// <summary>
		/// The default just marks recognition done, so DoInspect stops queueing the media for it.
		/// </summary>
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

		/// <summary>
		/// The default reports the writeback as done.
		/// </summary>
		protected virtual bool OnWriteback()
		{
			return true;
		}

		/// <summary>
		/// Returns true when the media was queued again while being processed, leaving LockState at
		/// 1 so the worker keeps it for its next batch; false means it went back to idle.
		/// </summary>
		public bool ProcessMedia(Media media)
		{
			_shouldRemoveFromCache = _shouldRefreshUi = false;
			// State 2 marks processing; a concurrent Enqueue then only changes it to 1 without
			// adding it to a queue.
			System.Threading.Thread.VolatileWrite(ref media.InspectData.LockState, 2);
			Media = media;
			// Each action is taken with Interlocked.Exchange, so one set by another thread after
			// this point stays on the media for the next pass.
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
			// While the queue is suspended, only media with a pending action or writeback are
			// processed.
			if(!MediaInspectorQueue.IsSuspended || HasWriteback || DeleteActionArgs != null || LoadActionArgs != null || RenameActionArgs != null || RotateActionArgs != null || SaveActionArgs != null || writebackArgs != null)
			{
				if(!media.SourceData.IsDeleted)
				{
					try
					{
						// Subclass errors are swallowed so that the database update and callbacks
						// below still run.
						OnProcessMedia();
					}
					catch
					{
					}
				}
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
				// An unfinished writeback is put back on the media's flag for a later pass.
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
			// Resets state 2 to 0; if an Enqueue changed it to 1 meanwhile, the exchange fails and
			// returns 1, giving true.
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

namespace Telranix.MediaExpert.Browser.Indexing
{
    #region Structure: InspectData

    /// <summary>
    /// Per-media inspection state; the ints are plain fields so that Interlocked and VolatileWrite
    /// can take them by reference.
    /// </summary>
    internal struct InspectData
    {
        /// <summary>
        /// 0 idle, 1 queued, 2 being processed.
        /// </summary>
        internal int LockState;

        internal bool IsInspectCompleted
        {
            get
            {
                return MetadataDone && PersonRecognitionDone;
            }
        }

        internal bool MetadataDone;
        internal bool PersonRecognitionDone;
        private DateTime _timeStamp;
        internal DateTime TimeStamp
        {
            get
            {
                return _timeStamp;
            }
            set
            {
                _timeStamp = value;
            }
        }
        /// <summary>
        /// Nonzero while metadata edits still need writing to the file.
        /// </summary>
        internal int Writeback;
    }

    #endregion
    #region Class: MediaInspectorQueue
    
    /// <summary>
    /// Spreads media round-robin over one worker thread per inspector and keeps progress counts for
    /// the UI.
    /// </summary>
    public sealed class MediaInspectorQueue : IDisposable
    {
        #region Inner types

        internal sealed class Worker
        {
            #region Static/Const fields

            /// <summary>
            /// Largest number of media taken into one batch.
            /// </summary>
            private const int Capacity = 10;

            #endregion
            #region Instance fields

            private volatile bool _isCancelled;
            private readonly MediaInspector _inspector;
            /// <summary>
            /// Pending media for this worker; it is also the monitor that Enqueue pulses and Run
            /// waits on.
            /// </summary>
            internal readonly List<Media> LocalQueue;
            private readonly MediaInspectorQueue _mediaInspectorQueue;
            private readonly List<Media> _workingList;

            #endregion
            #region Constructors/Destructors

            internal Worker(MediaInspectorQueue mediaInspectorQueue, MediaInspector inspector)
            {
                _inspector = inspector;
                LocalQueue = new List<Media>();
                _mediaInspectorQueue = mediaInspectorQueue;
                _workingList = new List<Media>();
            }

            #endregion
            #region Methods: Internal

            /// <summary>
            /// The pulse wakes Run if it is waiting on an empty queue, so it sees the cancel and
            /// leaves its loop.
            /// </summary>
            internal void Cancel()
            {
                _isCancelled = true;
                _inspector.IsCancelled = true;
                
                lock (LocalQueue)
                    System.Threading.Monitor.Pulse(LocalQueue);
            }

            /// <summary>
            /// Takes media from the end of the local queue by priority, stopping at Capacity: first
            /// those with actions or a pending writeback, then visible ones without metadata, then
            /// any without metadata, then the rest.
            /// </summary>
            private void FillWorkingList()
            {
                Media media;
                
                for (var i = LocalQueue.Count - 1; i > -1; i--)
                {
                    media = LocalQueue[i];

                    if (media.InspectData.Writeback == 0 && !media.Actions.HasActions)
                        continue;

                    LocalQueue.RemoveAt(i);
                    _workingList.Add(media);

                    if (_workingList.Count == Capacity)
                        return;
                }

                for (var i = LocalQueue.Count - 1; i > -1; i--)
                {
                    media = LocalQueue[i];

                    if (!media.IsVisible || media.InspectData.MetadataDone)
                        continue;

                    LocalQueue.RemoveAt(i);
                    _workingList.Add(media);

                    if (_workingList.Count == Capacity)
                        return;
                }

                for (var i = LocalQueue.Count - 1; i > -1; i--)
                {
                    media = LocalQueue[i];

                    if (media.InspectData.MetadataDone)
                        continue;

                    LocalQueue.RemoveAt(i);
                    _workingList.Add(media);

                    if (_workingList.Count == Capacity)
                        return;
                }

                for (var i = LocalQueue.Count - 1; i > -1 && _workingList.Count < Capacity; i--)
                {
                    media = LocalQueue[i];
                    LocalQueue.RemoveAt(i);
                    _workingList.Add(media);
                }

                _workingList.Reverse();
            }

            /// <summary>
            /// Media still in the batch, those queued again while being processed, go back to the
            /// local queue before the next fill.
            /// </summary>
            private void RequeueMedias()
            {
                for (int i = _workingList.Count - 1; i > -1; i--)
                    LocalQueue.Add(_workingList[i]);

                _workingList.Clear();
            }

            internal void Run()
            {
                _inspector.OnInitialize();

                while (!_isCancelled)
                {
                    lock (LocalQueue)
                    {
                        RequeueMedias();

                        while (!_isCancelled && LocalQueue.Count == 0)
                            System.Threading.Monitor.Wait(LocalQueue);

                        FillWorkingList();
                    }

                    // Media whose processing ended idle leave the batch and are counted as
                    // inspected; the rest stay for RequeueMedias.
                    var count = 0;
                    
                    for (var i = _workingList.Count - 1; i > -1; i--)
                        if (!_inspector.ProcessMedia(_workingList[i]))
                        {
                            _workingList.RemoveAt(i);
                            count++;
                        }
                    
                    if (count > 0)
                    {
                        System.Threading.Interlocked.Add(ref InspectedCount, count);
                        DelayAction.Invalidate();
                    }
                }

                // On exit, media that were never inspected are taken off the in-progress count.
                System.Threading.Interlocked.Add(ref InspectingCount, -(_workingList.Count + LocalQueue.Count));
                DelayAction.Invalidate();

                _inspector.OnDispose();

                // Only the last worker to finish pulses _workers, which releases Dispose.
                if (System.Threading.Interlocked.Increment(ref _mediaInspectorQueue._threadJoined) != _mediaInspectorQueue._workers.Length)
                    return;

                lock (_mediaInspectorQueue._workers)
                    System.Threading.Monitor.Pulse(_mediaInspectorQueue._workers);
            }

            #endregion
        }

        #endregion
        #region Static/Const fields

        /// <summary>
        /// Built on the application dispatcher with HandleProgressChanged as its action; each count
        /// change calls Invalidate.
        /// </summary>
        private static readonly DelayAction DelayAction;
        internal static event EventHandler ProgressChanged;
        public static event Action<Media> UnsupportedDetected;

        #endregion
        #region Instance Fields

        private int _index;
        /// <summary>
        /// While set, ProcessMedia skips media that have no pending action or writeback.
        /// </summary>
        internal static bool IsSuspended;
        /// <summary>
        /// Inspected and queued totals; HandleProgressChanged resets both when they are equal.
        /// </summary>
        internal static int InspectedCount;
        internal static int InspectingCount;
        /// <summary>
        /// Counts the workers that have left Run, compared against _workers.Length.
        /// </summary>
        private int _threadJoined;
        private readonly Worker[] _workers;

        #endregion

        #region Constructors/Destructors

        static MediaInspectorQueue()
        {
            DelayAction = new DelayAction(HandleProgressChanged, Application.Current.Dispatcher, 250);
        }

        /// <summary>
        /// Each inspector is bound to this queue and the media source and gets its own background
        /// STA thread at below-normal priority, named after its type and index.
        /// </summary>
        internal MediaInspectorQueue(MediaSource mediaSource, MediaInspector[] mediaInspectors)
        {
            _workers = new Worker[mediaInspectors.Length];

            for (var i = _workers.Length - 1; i > -1; i--)
            {
                var inspector = mediaInspectors[i];
                inspector.InspectorQueue = this;
                inspector.MediaSource = mediaSource;

                var worker = _workers[i] = new Worker(this, inspector);

                var thread = new System.Threading.Thread(worker.Run)
                {
                    IsBackground = true,
                    Name = inspector.GetType().Name + ' ' + i,
                    Priority = System.Threading.ThreadPriority.BelowNormal
                };
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
            }
        }

        #endregion
        #region Methods: Public

        /// <summary>
        /// Cancels every worker, then waits on _workers until the last one pulses after disposing
        /// its inspector; Wait releases the lock so that worker can enter.
        /// </summary>
        public void Dispose()
        {
            lock (_workers)
            {
                for (var i = _workers.Length - 1; i > -1; i--)
                    _workers[i].Cancel();

                System.Threading.Monitor.Wait(_workers);
            }
        }

        #endregion
        #region Methods: Internal

        internal void Enqueue(Media media)
        {
            // Only an idle media (0) is added; a queued or processing one just gets state 1, which
            // keeps a processing media in its worker's batch.
            if (System.Threading.Interlocked.Exchange(ref media.InspectData.LockState, 1) != 0)
                return;

            System.Threading.Interlocked.Increment(ref InspectingCount);

            DelayAction.Invalidate();

            // The uint cast keeps the index non-negative after Interlocked.Increment wraps past
            // int.MaxValue.
            var worker = _workers[(uint)System.Threading.Interlocked.Increment(ref _index) % _workers.Length];
            lock (worker.LocalQueue)
            {
                worker.LocalQueue.Add(media);
                // Pulses only on the first item, since Run waits only while the queue is empty.
                if (worker.LocalQueue.Count == 1)
                    System.Threading.Monitor.Pulse(worker.LocalQueue);
            }
        }

        internal void EnqueueIfNeeded(Media media, DateTime timeStamp, bool isReadOnly)
        {
            // Queues when the timestamp changed or inspection is incomplete, or when a writable
            // file has pending actions or a pending writeback.
            if (media.InspectData.TimeStamp != timeStamp ||
                !media.InspectData.IsInspectCompleted ||
                (!isReadOnly && (media.Actions.HasActions || media.InspectData.Writeback != 0)))
                Enqueue(media);
        }

        private static void HandleProgressChanged()
        {
            var inspectedCount = System.Threading.Thread.VolatileRead(ref InspectedCount);

            // When every queued media has been inspected, both counters drop to zero: 5 queued and
            // 5 inspected become 0 and 0, while 7 and 5 stay. Subtracting the value read, rather
            // than zeroing, keeps inspections that finish after the read.
            if (System.Threading.Interlocked.CompareExchange(ref InspectingCount, 0, inspectedCount) == inspectedCount)
                System.Threading.Interlocked.Add(ref InspectedCount, -inspectedCount);

            if (ProgressChanged != null)
                ProgressChanged(null, EventArgs.Empty);
        }

        internal static void ReportUnsupportedMedia(Media media)
        {
            if (UnsupportedDetected != null)
                UnsupportedDetected(media);
        }

        #endregion
    }

    #endregion
}
