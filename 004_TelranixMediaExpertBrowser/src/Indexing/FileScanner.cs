/*
 * Scans media folders on a background thread and brings _source.Medias in line with the files it
 * finds. The worker first groups the known media by their first file path and marks them
 * unscanned. It then drains a directory queue breadth-first, creating or marking media for files
 * with a listed extension and passing them to the inspector queue. Unscanned media under handled
 * directories, and under directories never reached, are then deleted, and the completed callback
 * runs. QueueDirectory can swap in a one-directory forced queue at any time; the worker notices
 * between files and drains that queue before returning to the interrupted one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Telranix.MediaExpert.Browser.Helpers;
using Microsoft.WindowsAPICodePack.Shell;

namespace Telranix.MediaExpert.Browser.Indexing
{
    #region FileScanner

    internal sealed class FileScanner : IDisposable
    {
        #region Fields

        private readonly Action _completed;
        private readonly DirectoriesValidator _directoriesValidator;
        private readonly HashSet<string> _extensions;
        /// <summary>
        /// Written by callers of QueueDirectory and read by the worker, hence volatile. While
        /// non-null it takes over from _priorityQueue until it is emptied.
        /// </summary>
        private volatile Queue<DirectoryInfo> _forcedQueue;
        private volatile bool _isDisposed;
        /// <summary>
        /// Tracks whether the worker holds the monitor on _source.Medias, so the lock is entered
        /// once per directory and exited once. Only the worker thread touches it, as Monitor
        /// requires.
        /// </summary>
        private bool _isMediasLocked;
        private readonly object _lockInstance;
        /// <summary>
        /// Known media grouped by Filepath[0], compared case-insensitively. An entry is removed
        /// once its directory is handled, so whatever remains at the end was never reached.
        /// </summary>
        private readonly Dictionary<string, List<Media>> _mediasByPath;
        private readonly Queue<DirectoryInfo> _priorityQueue;
        private readonly HashSet<string> _scannedDirectories;
        private readonly FileMediaSource _source;
        private readonly Thread _thread;
        /// <summary>
        /// The queue the worker is draining. It is compared by reference with GetQueue to detect
        /// that a forced queue has been installed.
        /// </summary>
        private Queue<DirectoryInfo> _workerQueue;

        #endregion

        internal FileScanner(FileMediaSource source, DirectoriesValidator directoriesValidator,
            HashSet<string> extensions, IEnumerable<DirectoryInfo> directories, Action completed)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (directoriesValidator == null)
            {
                throw new ArgumentNullException("directoriesValidator");
            }
            if (directories == null)
            {
                throw new ArgumentNullException("directories");
            }
            if (extensions == null)
            {
                throw new ArgumentNullException("extensions");
            }

            _completed = completed;
            _directoriesValidator = directoriesValidator;
            _extensions = extensions;
            _mediasByPath = new Dictionary<string, List<Media>>(StringComparer.OrdinalIgnoreCase);
            _lockInstance = new object();
            // The starting directories, filtered through ShouldQueueDirectory like later requests.
            _priorityQueue = new Queue<DirectoryInfo>(
                directories.Where(_directoriesValidator.ShouldQueueDirectory));
            _scannedDirectories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            _source = source;
            // The thread starts before the constructor returns, so every field it reads is
            // assigned above this point.
            _thread = new Thread(ScanWorker) {IsBackground = true, Name = "FileScanner", Priority = ThreadPriority.BelowNormal};
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            // The worker checks _isDisposed between files and directories. Join waits at most one
            // second and does not stop the thread.
            _thread.Join(1000);
        }

        #endregion

        private void CompleteScan()
        {
            // Skipped after Dispose, so an unfinished scan does not delete media in directories it
            // simply did not reach.
            if (_mediasByPath.Count != 0 && !_isDisposed)
            {
                // These are the medias that we have not marked as scanned yet (we clean them up later)
                foreach (var remainingMedia in _mediasByPath.Values)
                {
                    RemoveUnscannedFiles(remainingMedia);
                }
                // RemoveUnscannedFiles may have taken the Medias lock. It is released here because
                // this path runs outside ScanDirectory's finally.
                EnsureUnlock();
            }

            if (_completed != null)
            {
                _completed();
            }
        }

        private void EnsureLock()
        {
            if (_isMediasLocked)
            {
                return;
            }
            // Held across all the files of one directory instead of per file. EnsureUnlock in
            // ScanDirectory's finally releases it, even after an IO error.
            Monitor.Enter(_source.Medias);
            _isMediasLocked = true;
        }

        private void EnsureUnlock()
        {
            if (!_isMediasLocked)
            {
                return;
            }
            Monitor.Exit(_source.Medias);
            _isMediasLocked = false;
        }

        private void FillMediasByPathDictionary()
        {
            lock (_source.Medias)
            {
                foreach (Media media in _source.Medias.Values)
                {
                    string[] filepath = media.Filepath;
                    if (filepath == null || filepath.Length == 0)
                    {
                        continue;
                    }
                    List<Media> mediaList;
                    if (!_mediasByPath.TryGetValue(filepath[0], out mediaList))
                    {
                        _mediasByPath.Add(filepath[0], mediaList = new List<Media>());
                    }
                    // Every grouped media starts unscanned. Inspect marks the files it finds, and
                    // RemoveUnscannedFiles deletes the rest. Media with no Filepath keep their
                    // flags and are never removed here.
                    media.SourceData.IsScanned = false;

                    mediaList.Add(media);
                }
            }
        }

        private Queue<DirectoryInfo> GetQueue()
        {
            return _forcedQueue ?? _priorityQueue;
        }

        private void Inspect(FileInfo fileInfo)
        {
            EnsureLock();

            Media media;
            // Keys drop the first three characters, the drive root: "C:\Photos\a.jpg" becomes
            // "Photos\a.jpg".
            string key = fileInfo.FullName.Substring(3);

            if (!_source.Medias.TryGetValue(key, out media))
            {
                media = _source.CreateNewMedia(fileInfo.FullName);
                _source.Medias.Add(key, media);
                _source.InvalidateMedia(media);
            }
            media.SourceData.IsScanned = true;
            _source.InspectorQueue.EnqueueIfNeeded(media, fileInfo.GetTimestamp(), fileInfo.IsReadOnly);
        }

        private bool IsPriorityChanged()
        {
            // True after Dispose, or once QueueDirectory has installed a queue other than the one
            // being drained. The current scan then stops early so the worker can switch queues.
            return _isDisposed || !ReferenceEquals(_workerQueue, GetQueue());
        }

        private void QueueDirectories(DirectoryInfo directory)
        {
            foreach (DirectoryInfo foundDirectory in directory.EnumerateDirectories())
            {
                // Since the queue can be changed, we need to verify such a change in the queue.
                if (IsPriorityChanged())
                {
                    break;
                }
                // Subdirectories go to the back of the current queue, which gives breadth-first
                // order.
                _workerQueue.Enqueue(foundDirectory);
            }
        }

        internal void QueueDirectory(DirectoryInfo directory)
        {
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }
            if (_isDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            // Make sure the file should be part of this source
            if (!_directoriesValidator.ShouldQueueDirectory(directory))
            {
                return;
            }

            // Replaces any earlier forced queue rather than adding to it, so only the latest
            // request stays pending. The lock keeps this in step with the worker's choice of
            // queue.
            var queue = new Queue<DirectoryInfo>();
            queue.Enqueue(directory);

            lock (_lockInstance)
            {
                _forcedQueue = queue;
            }
        }

        private void RemoveUnscannedFiles(List<Media> list)
        {
            // Runs backwards over the list and leaves deleted or scanned media alone. The lock is
            // taken only when something must be removed.
            for (int i = list.Count - 1; i > -1 && !_isDisposed; i--)
            {
                // Ignore the deleted...
                Media media = list[i];
                if (!media.SourceData.IsScanned && !media.SourceData.IsDeleted)
                {
                    EnsureLock();
                    _source.Medias.Delete(media);
                    // To restore the media in the tree (if required).
                    _source.InspectorQueue.Enqueue(media);
                }
            }
        }

        private void RemoveUnscannedFiles(string directoryName)
        {
            List<Media> list;
            if (!_mediasByPath.TryGetValue(directoryName, out list))
            {
                return;
            }

            RemoveUnscannedFiles(list);

            // Removing the entry keeps CompleteScan from handling this directory again.
            _mediasByPath.Remove(directoryName);
        }

        private void ScanDirectory(DirectoryInfo directory)
        {
            try
            {
                // Validate folder
                bool isReadyScanned, isReadyEnumDirectory;
                _directoriesValidator.ValidateDirectory(directory, out isReadyScanned, out isReadyEnumDirectory);
                if (!isReadyEnumDirectory && !_isDisposed)
                {
                    QueueDirectories(directory);
                }

                if (!isReadyScanned)
                {
                    // A directory that was already fully scanned, such as one also requested
                    // through QueueDirectory, returns here without being scanned again or cleaned
                    // up.
                    if (_isDisposed || _scannedDirectories.Contains(directory.FullName))
                    {
                        return;
                    }
                    if (!ScanFiles(directory))
                    {
                        // The directory goes to the back of the old queue, which resumes once the
                        // forced queue is empty; its subdirectories are queued again at that
                        // point.
                        _workerQueue.Enqueue(directory); // this is to requeue a directory that has not been scanned
                        return;
                    }
                }
                // Directory has either been disabled for scanning, or already scanned (a queue can happen twice)
                RemoveUnscannedFiles(directory.FullName);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            finally
            {
                EnsureUnlock();
            }
        }

        private bool ScanFiles(DirectoryInfo directory)
        {
            foreach (FileInfo file in directory.EnumerateFiles())
            {
                // If the queue is changed by a priority event from FileMediaSource, we stop the enumeration.
                if (IsPriorityChanged())
                {
                    return false;
                }
                if (!_extensions.Contains(file.Extension))
                {
                    continue;
                }
                Inspect(file);
            }
            // Recorded only after a full pass, so an interrupted directory is scanned again from
            // the start.
            _scannedDirectories.Add(directory.FullName);

            return true;
        }

        private void ScanWorker()
        {
            // Build a dictionary of medias by file path (all of them are considered to be scanned)
            FillMediasByPathDictionary();

            // Main scanning loop
            while (!_isDisposed)
            {
                lock (_lockInstance)
                {
                    // A drained forced queue is dropped, so GetQueue falls back to the priority
                    // queue.
                    if (_forcedQueue != null && _forcedQueue.Count == 0)
                    {
                        _forcedQueue = null;
                    }

                    if (!_isDisposed)
                    {
                        _workerQueue = GetQueue();
                        if (_workerQueue.Count == 0)
                        {
                            // Runs while holding _lockInstance, so QueueDirectory waits until the
                            // cleanup and the completed callback finish. The thread then ends.
                            CompleteScan();
                            break;
                        }
                    }
                }

                // Leaves the inner loop when the forced queue changes and returns to the outer
                // loop to pick up the new queue.
                while (!_isDisposed && !IsPriorityChanged() && _workerQueue.Count > 0)
                {
                    DirectoryInfo directory = _workerQueue.Dequeue();
                    ScanDirectory(directory);
                }
            }
        }
    }

    #endregion
}
