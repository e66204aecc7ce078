/*
 * Stores PNG thumbnails for one media source as files on disk and loads them back in the
 * background for the media that are visible. SaveThumbnail shrinks a bitmap, writes it and marks
 * the media as refreshed. RequestLoad wakes a set of worker threads, and each worker decodes the
 * refreshed thumbnails in its share of the current instance array. A dispatcher action then copies
 * the decoded bitmaps into the instances on the UI thread. Each media's own lock keeps a load from
 * reading a file while it is being written, and Dispose waits for the last worker to leave before
 * it returns.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// Service for thumbnails fetching.
    /// </summary>
    public sealed class ThumbnailDatabase
    {
        #region Private fields

        /// <summary>
        /// Base source path.
        /// </summary>
        private readonly string _baseSourcePath;

        /// <summary>
        /// Collection of element instances.
        /// </summary>
        private volatile ElementInstance[] _instances;

        /// <summary>
        /// Flag that indicates if serivce has been disposed.
        /// </summary>
        private volatile bool _isDisposed;

        /// <summary>
        /// Flag that indicates if thumbnails are being updated.
        /// </summary>
        private int _isUpdatingThumbnails;

        /// <summary>
        /// Increment when the worker manager is disposing.
        /// </summary>
        private int _loadWorkerDisposedCount;

        /// <summary>
        /// Collection of worker threads.
        /// </summary>
        private readonly LoadWorker[] _loadWorkers;

        /// <summary>
        /// Lock instance.
        /// </summary>
        private readonly object _lockInstance;

        /// <summary>
        /// Flags that indicates path existance.
        /// </summary>
        private readonly bool[] _pathExists;

        /// <summary>
        /// Temporary string builder.
        /// </summary>
        [ThreadStatic]
        private static StringBuilder _sb;

        /// <summary>
        /// Synchronization context action.
        /// </summary>
        private readonly Action _updateThumbnailsAction;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates service to manage thumbnails.
        /// </summary>
        /// <param name="mediaSource">Media source</param>
        internal ThumbnailDatabase(MediaSource mediaSource)
        {
            // In design mode the constructor leaves every field unset and starts no worker
            // threads.
            if (Helper.IsInDesignMode)
                return;
            // The path has the form thumbnail root, then source id, then a trailing separator, so
            // GetFilename only has to append the bucket and file name.
            _baseSourcePath = AppEnvironment.ThumbnailPath + Path.DirectorySeparatorChar + mediaSource.Source.Id +
                                      Path.DirectorySeparatorChar;
            _instances = new ElementInstance[0];
            // One worker per processor; each one scans a stripe of the instance array, so the
            // count is also the stride used in Run.
            _loadWorkers = new LoadWorker[Environment.ProcessorCount];
            _lockInstance = new object();
            // The array length sets the number of subfolders that files are spread over, and each
            // entry records that its folder has already been created, which saves a directory
            // check on each save.
            _pathExists = new bool[300];

            // Create all the workers 
            for (var index = 0; index < _loadWorkers.Length; index++)
                _loadWorkers[index] = new LoadWorker(this, index);

            // Runs on the dispatcher thread and is queued by RequestUpdate.
            _updateThumbnailsAction = delegate
                                      {
                                          // The flag is cleared before the pass. A bitmap that a
                                          // worker stores after this point queues a new update,
                                          // and one stored before it is picked up by this pass, so
                                          // no bitmap is left waiting.
                                          Thread.VolatileWrite(ref _isUpdatingThumbnails, 0);
                                          var instances = _instances;
                                          for (var index = instances.Length - 1; index > -1; index--)
                                          {
                                              var instance = instances[index];
                                              var media = instance.Media;
                                              // Visible instances take the new bitmap only if one
                                              // was decoded, so they keep their current thumbnail
                                              // otherwise. Hidden instances drop theirs to release
                                              // memory.
                                              if (media.IsVisible)
                                              {
                                                  if (media.ThumbnailData.Bitmap != null)
                                                      instance.Thumbnail = media.ThumbnailData.Bitmap;
                                              }
                                              else
                                                  instance.Thumbnail = null;

                                              // Clearing the bitmap for every media means each
                                              // decoded bitmap is handed over once.
                                              media.ThumbnailData.Bitmap = null;
                                          } // for
                                      };
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Removes all the thumbnails from database.
        /// </summary>
        internal static void DeleteThumbnails()
        {
            // IO and access errors are swallowed, so a locked or protected folder leaves part of
            // the files behind without failing the caller.
            try
            {
                var path = AppEnvironment.ThumbnailPath;
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
            catch (IOException)
            {
                // Continue
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Removes all the medias from database with the specified source id.
        /// </summary>
        /// <param name="sourceId">Source id</param>
        internal static void DeleteThumbnails(Guid sourceId)
        {
            try
            {
                // Removes only the subtree of one source, which is the same folder that
                // _baseSourcePath points to for that source.
                var path = Path.Combine(AppEnvironment.ThumbnailPath, sourceId.ToString());
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
            catch (IOException)
            {
                // Continue
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Delete thumbnail of media.
        /// </summary>
        /// <param name="media">Media</param>
        internal void DeleteThumbnail(Media media)
        {
            try
            {
                // HasThumbnail is cleared even when the delete fails, so a later load treats the
                // media as having no thumbnail.
                File.Delete(GetFilename(media));
            }
            catch (IOException)
            {
                // Continue
            }
            catch (UnauthorizedAccessException)
            {
            }
            media.ThumbnailData.HasThumbnail = false;
        }

        /// <summary>
        /// Releases the thumbnail service.
        /// </summary>
        public void Dispose()
        {
            var takenLock = false;
            try
            {
                // Setting the flag and pulsing under the same lock as the workers' wait means that
                // a worker checks the flag either before it waits or after it is woken.
                Monitor.Enter(_lockInstance, ref takenLock);

                if (_isDisposed)
                    return;
                _isDisposed = true;
                // Wakes every idle worker so it sees _isDisposed and leaves its loop.
                Monitor.PulseAll(_lockInstance);

                // Blocks until the last worker to exit pulses the lock in Run. A second call
                // returns at once because of the flag.
                Monitor.Wait(_lockInstance);
            }
            finally
            {
                if (takenLock)
                    Monitor.Exit(_lockInstance);
            }
        }

        /// <summary>
        /// Builds root\bucket\id.tmp, where the bucket is the id modulo the number of buckets. For
        /// example, id 1234 with 300 buckets gives root\34\1234.tmp.
        /// </summary>
        private string GetFilename(Media media)
        {
            var subPath = media.Id % _pathExists.Length;
            // The builder is thread-static, so the workers and the saving thread each reuse their
            // own builder without locking.
            if (_sb == null)
                _sb = new StringBuilder();
            else
                _sb.Length = 0;
            _sb.Append(_baseSourcePath);
            _sb.Append(subPath);
            _sb.Append(Path.DirectorySeparatorChar);
            _sb.Append(media.Id);
            _sb.Append(".tmp");
            return _sb.ToString();
        }

        /// <summary>
        /// Loads thumbnail of specified media.
        /// </summary>
        /// <param name="elementInstance">Element instance</param>
        /// <returns>Thumbnail or null if thumbnails doesn't exist</returns>
        public BitmapSource LoadThumbnail(ElementInstance elementInstance)
        {
            // Delegates to the private overload for the media behind this instance.
            return LoadThumbnail(elementInstance.Media);
        }

        /// <summary>
        /// Loads thumbnail of specified media.
        /// </summary>
        /// <param name="media">Media</param>
        /// <returns>Thumbnail or null if no thumbnail</returns>
        private BitmapSource LoadThumbnail(Media media)
        {
            // TryEnter skips a media whose thumbnail is being written instead of blocking on it.
            // The lock is only taken when the method gets past this check, and that is why the
            // finally block can always release it.
            if (!media.ThumbnailData.HasThumbnail || !Monitor.TryEnter(media.ThumbnailData.LockInstance))
                return null;
            var filename = GetFilename(media);
            FileStream stream = null;
            try
            {
                // FileShare.ReadWrite lets the read open even while another handle still has the
                // file open.
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 131072, FileOptions.SequentialScan);

                // An empty file is treated as having no thumbnail.
                if (stream.Length == 0)
                    return null;

                // OnLoad decodes all the pixels right away, so the returned frame stays usable
                // after the stream is disposed below.
                var bitmapDecoder = new PngBitmapDecoder(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                return bitmapDecoder.Frames[0];
            }
            catch
            {
                // Any failure, such as a missing or corrupt file, gives null, and the caller
                // treats null as nothing loaded.
                return null;
            }
            finally
            {
                Monitor.Exit(media.ThumbnailData.LockInstance);
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Requests for loading a few thumbnails.
        /// </summary>
        public void RequestLoad()
        {
            // Is one of the loader not loading yes => take it
            var oneIsTaken = false;
            // Marks every worker as having work. If at least one was idle (state 0), it may be
            // waiting, so a pulse is needed. Busy workers see the 1 at the top of their next loop
            // and run another pass without waiting.
            for (var index = _loadWorkers.Length - 1; index > -1; index--)
            {
                if (Interlocked.Exchange(ref _loadWorkers[index].LockState, 1) == 0)
                    oneIsTaken = true;
            }

            // If every worker was already marked, none is idle and no pulse is sent.
            if (!oneIsTaken)
                return;

            var takenLock = false;
            try
            {
                Monitor.Enter(_lockInstance, ref takenLock);
                Monitor.PulseAll(_lockInstance);
            }
            finally
            {
                if (takenLock)
                    Monitor.Exit(_lockInstance);
            }
        }

        /// <summary>
        /// Requests for update (sychronization context).
        /// </summary>
        private void RequestUpdate()
        {
            // The exchange lets only one dispatcher callback be queued at a time. Workers that
            // finish while it is pending share that callback.
            if (!_isDisposed && Interlocked.Exchange(ref _isUpdatingThumbnails, 1) == 0)
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, _updateThumbnailsAction);
        }

        /// <summary>
        /// Saves a thumbnail at the specified path.
        /// </summary>
        /// <param name="bitmap">Bitmap</param>
        /// <param name="filename">Target filename</param>
        private static void SaveBitmap(BitmapSource bitmap, string filename)
        {
            // The frame is frozen before encoding because the caller may be a worker thread rather
            // than the UI thread.
            var frame = BitmapFrame.Create(bitmap);
            frame.Freeze();
            var encoder = new PngBitmapEncoder { Frames = { frame }, Interlace = PngInterlaceOption.Off };
            // FileMode.Create overwrites an existing thumbnail, and FileShare.None keeps others
            // from opening the file while it is written.
            using (var fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None, 131072, FileOptions.SequentialScan))
                encoder.Save(fileStream);
        }

        /// <summary>
        /// Save the thumbnail of the specified media.
        /// </summary>
        /// <param name="media">Media</param>
        /// <param name="bitmap">Bitmap</param>
        internal void SaveThumbnail(Media media, BitmapSource bitmap)
        {
            // The longer side is capped at 380 pixels while the aspect ratio is kept. For example,
            // 1920×1080 gives a scale of 380/1920 ≈ 0.198 and a result of 380×214.
            var width = bitmap.PixelWidth;
            var height = bitmap.PixelHeight;

            // Downsampling
            if (width > 380 || height > 380)
            {
                var scale = width > height
                                ? 380d / width
                                : 380d / height;
                bitmap = new TransformedBitmap(bitmap, new ScaleTransform(scale, scale));
            }

            var subPath = media.Id % _pathExists.Length;
            var filename = GetFilename(media);

            // Create path if not exists
            if (!_pathExists[subPath])
            {
                // Creates the bucket folder the first time it is used, then remembers it in
                // _pathExists so later saves into that bucket skip the check.
                var path = Path.GetDirectoryName(filename);
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                    Directory.CreateDirectory(path);
                _pathExists[subPath] = true;
            }

            var takenLock = false;
            try
            {
                // Holding the media lock while writing makes LoadThumbnail's TryEnter fail, so it
                // never decodes a half-written file. HasThumbnail is set only after the save
                // succeeds.
                Monitor.Enter(media.ThumbnailData.LockInstance, ref takenLock);
                SaveBitmap(bitmap, filename);
                media.ThumbnailData.HasThumbnail = true;
            }
            finally
            {
                if (takenLock)
                    Monitor.Exit(media.ThumbnailData.LockInstance);
            }

            // Refreshed marks the file as new, so a worker loads it once and resets the flag in
            // Run.
            Thread.VolatileWrite(ref media.ThumbnailData.Refreshed, 1);
            // Only visible media wake the workers, because Run skips hidden ones anyway.
            if (media.IsVisible)
                RequestLoad();
        }

        /// <summary>
        /// Updates instances.
        /// </summary>
        /// <param name="instances">Instances</param>
        internal void UpdateInstances(ElementInstance[] instances)
        {
            // Workers take a local copy of this reference at the start of each pass, so swapping
            // it mid-pass does not disturb a running scan.
            _instances = instances;
            RequestLoad();
        }

        #endregion

        #region Private type: LoadWorker

        /// <summary>
        /// Thumbnail-loading worker thread.
        /// </summary>
        private sealed class LoadWorker
        {
            #region Private fields

            /// <summary>
            /// Worker index.
            /// </summary>
            private readonly int _index;

            /// <summary>
            /// Lock state (0: Not taken, 1: Taken)
            /// </summary>
            internal int LockState;

            /// <summary>
            /// Service that controllers this worker.
            /// </summary>
            private readonly ThumbnailDatabase _service;

            #endregion

            #region Constructor

            /// <summary>
            /// Initializes a manager thread for running routine.
            /// </summary>
            /// <param name="service">Service that controllers this worker</param>
            /// <param name="index">Worker index</param>
            internal LoadWorker(ThumbnailDatabase service, int index)
            {
                _index = index;
                _service = service;
                // Background threads do not keep the process alive. The STA apartment on the next
                // line is set before Start, because the apartment state cannot be changed once the
                // thread runs.
                var worker = new Thread(Run) { IsBackground = true, Name = "ThumbnailLoadWorker " + index, Priority = ThreadPriority.BelowNormal };
                worker.SetApartmentState(ApartmentState.STA);
                worker.Start();
            }

            #endregion

            #region Routines

            /// <summary>
            /// Permanent routine of background worker thread.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
            private void Run()
            {
                // Each worker handles the indices index, index + count, and so on. For example,
                // with 4 workers, worker 1 scans 1, 5, 9 and onward.
                var increment = _service._loadWorkers.Length;
                // The first exchange both reads and consumes the work signal. A 1 means work was
                // requested during the last pass, so the worker scans again at once.
                while (!_service._isDisposed)
                {
                    // No job to do => wait the user wakes up the scheduler
                    if (Interlocked.Exchange(ref LockState, 0) == 0)
                    {
                        var takenLock = false;
                        try
                        {
                            Monitor.Enter(_service._lockInstance, ref takenLock);
                            // The state is checked again under the lock because RequestLoad sets
                            // LockState before it takes the lock and pulses. A request that
                            // arrives between the two checks is seen here and does not sleep
                            // through its pulse.
                            if (!(_service._isDisposed) && Interlocked.Exchange(ref LockState, 0) == 0)
                            {
                                Monitor.Wait(_service._lockInstance);
                            }
                        }
                        finally
                        {
                            if (takenLock)
                                Monitor.Exit(_service._lockInstance);
                        }

                        // A worker woken by Dispose stops here instead of running another scan.
                        if (_service._isDisposed) // from this moment workers must leave
                            break;
                    }

                    var hasLoadedOne = false;
                    var instances = _service._instances;
                    for (var index = _index; index < instances.Length; index += increment)
                    {
                        var instance = instances[index];

                        var media = instance.Media;
                        // The exchange on Refreshed claims the thumbnail, so each saved file is
                        // loaded once per save.
                        if (media.IsVisible && media.ThumbnailData.HasThumbnail && !(_service._isDisposed) &&
                            Interlocked.Exchange(ref media.ThumbnailData.Refreshed, 0) != 0)
                        {
                            var bitmap = _service.LoadThumbnail(media);
                            // When a load fails, for example because a save is holding the media
                            // lock, the worker marks itself busy and makes another pass without
                            // waiting.
                            if (bitmap == null)
                                Thread.VolatileWrite(ref LockState, 1);
                            else
                            {
                                media.ThumbnailData.Bitmap = bitmap;
                                hasLoadedOne = true;
                            }
                        }
                    } // for
                    // Hands the decoded bitmaps to the UI thread only when this pass produced at
                    // least one.
                    if (hasLoadedOne)
                        _service.RequestUpdate();
                } // while (!service._isDisposed...)

                // The counter reaches the worker count only in the last worker to exit, and only
                // that worker pulses the waiting Dispose call.
                if (Interlocked.Increment(ref _service._loadWorkerDisposedCount) != increment) // Not last worker => leave
                    return;

                // Last worker => Wake up dispose method
                var lastTakenLock = false;
                try
                {
                    Monitor.Enter(_service._lockInstance, ref lastTakenLock);
                    Monitor.Pulse(_service._lockInstance);
                }
                finally
                {
                    if (lastTakenLock)
                        Monitor.Exit(_service._lockInstance);
                }
            }

            #endregion
        }
        #endregion
    }
}
