using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Telranix.MediaExpert.Browser.Helpers;
using Microsoft.WindowsAPICodePack.Shell;

namespace Telranix.MediaExpert.Browser.Indexing
{
    #region FileMonitor

    /// <summary>
    /// Watches the source root and hands filtered events to a single background thread that updates
    /// the media index, so the watcher's callback thread never waits on index work.
    /// </summary>
    internal sealed class FileMonitor : IDisposable
    {
        #region Fields

        private readonly DirectoriesValidator _directoriesValidator;
        private readonly HashSet<string> _extensions;
        private readonly DirectorySet _includedPath;
        private volatile bool _isDisposed;
        private readonly List<FileSystemEventArgs> _monitorQueue;
        private readonly FileMediaSource _source;
        private readonly Thread _thread;
        private readonly FileSystemWatcher _watcher;

        #endregion

        /// <summary>
        /// All four arguments are required. The included path set is frozen here, so no directory
        /// can be added to it after the monitor exists.
        /// </summary>
        internal FileMonitor(FileMediaSource mediaSource, DirectoriesValidator directoriesValidator,
            DirectorySet includedPath, HashSet<string> extensions)
        {
            if (mediaSource == null)
            {
                throw new ArgumentNullException("mediaSource");
            }
            if (directoriesValidator == null)
            {
                throw new ArgumentNullException("directoriesValidator");
            }
            if (includedPath == null)
            {
                throw new ArgumentNullException("includedPath");
            }
            if (extensions == null)
            {
                throw new ArgumentNullException("extensions");
            }

            _directoriesValidator = directoriesValidator;
            _extensions = extensions;
            _includedPath = includedPath;
            _source = mediaSource;
            // Starts with room for 100000 events so that a burst of changes rarely makes the list
            // grow while the lock is held.
            _monitorQueue = new List<FileSystemEventArgs>(100000);

            // Prevent new directories from being added, this will save some processing time, as well as freeze this
            // collection for thread safety.
            includedPath.Freeze();

            // Prepare the file monitor thread
            _thread = new Thread(MonitorWorker) {IsBackground = true, Name = "FileMonitor", Priority = ThreadPriority.BelowNormal};
            // The worker thread is started before the watcher, so it is already waiting when the
            // first event is queued.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();

            try
            {
                // This uses the watcher's largest buffer size, 64 KB, to cut the chance of losing
                // events during large copies. Only file names, directory names, attributes and
                // last write times raise events.
                _watcher = new FileSystemWatcher(mediaSource.Root)
                               {
                                   IncludeSubdirectories = true,
                                   InternalBufferSize = 65536,
                                   NotifyFilter =
                                       NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes |
                                       NotifyFilters.LastWrite
                               };
                _watcher.Created += HandleWatcher;
                _watcher.Changed += HandleWatcher;
                _watcher.Deleted += HandleWatcher;
                _watcher.Renamed += HandleWatcher;
                _watcher.EnableRaisingEvents = true;
            }
            catch (ArgumentException)
            {
                // Minor bug in FileSystemWatcher, probably destructor related.
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            // The watcher stays null if its constructor threw, so the check is needed.
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
            }

            // This will allow the thread to finish if it's waiting for a queue item
            lock (_monitorQueue)
            {
                Monitor.PulseAll(_monitorQueue);
            }

            // The worker runs in the background, so waiting at most one second keeps Dispose from
            // blocking when an event is slow to process.
            _thread.Join(1000);
        }

        #endregion

        /// <summary>
        /// Returns false instead of throwing when the path cannot be reached or read.
        /// </summary>
        private static bool FileExists(string filename)
        {
            try
            {
                return File.Exists(filename);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return false;
        }

        /// <summary>
        /// Runs on the watcher's thread. An event with no extension is treated as a directory and
        /// checked on its own path. A file is checked on its containing directory and must have a
        /// known extension.
        /// </summary>
        private void HandleWatcher(object sender, FileSystemEventArgs e)
        {
            if (_isDisposed)
            {
                return;
            }

            // Directories are reported to us without an extension, as are some volumes
            string extension = Path.GetExtension(e.Name);

            string directoryName;
            if (string.IsNullOrEmpty(extension))
            {
                // Only directories inside the frozen included set that are not excluded get
                // through.
                if (_directoriesValidator.IsExcludedPath(e.FullPath) || !_includedPath.Contains(e.FullPath))
                {
                    return;
                }
            }
            else
            {
                // Check if the extension is of interest to the source
                if (!_extensions.Contains(extension))
                {
                    return;
                }

                directoryName = Path.GetDirectoryName(e.FullPath);
                if (_directoriesValidator.IsExcludedPath(directoryName) || !_includedPath.Contains(directoryName))
                {
                    return;
                }
            }

            // Queue the event, allowing FileSystemWatcher to raise the next event as soon as possible
            lock (_monitorQueue)
            {
                _monitorQueue.Add(e);
                // The worker only waits while the queue is empty, so it needs a pulse only when
                // the first item arrives. Later items are picked up in the same batch.
                if (_monitorQueue.Count == 1)
                {
                    Monitor.Pulse(_monitorQueue);
                }
            }
        }

        /// <summary>
        /// Media keys are the full path without its first three characters, the drive root. For
        /// example, "y:\a\b.jpg" gives the key "a\b.jpg".
        /// </summary>
        private void MonitorDeletedFile(FileSystemEventArgs args)
        {
            // Find the associated media
            Media media;
            string key = args.FullPath.Substring(3);

            lock (_source.Medias)
            {
                if (!_source.Medias.TryGetValue(key, out media))
                {
                    return;
                }

                // The media is marked both scanned and deleted before it goes to the inspector,
                // which stops a later rescan from treating it as unscanned.
                _source.Medias.Remove(media.Uri);
                media.SourceData.IsScanned = media.SourceData.IsDeleted = true;
            }
            _source.InspectorQueue.Enqueue(media);
        }

        /// <summary>
        /// The trailing backslash makes "y:\folder" match "folder\x.jpg" but not "folder2\x.jpg".
        /// </summary>
        private void MonitorDeletedFolder(FileSystemEventArgs args)
        {
            // Folder y:\folder has been deleted, find all medias below y:\folder\
            string path = args.FullPath.Substring(3) + '\\';

            Media[] medias;
            lock (_source.Medias)
            {
                // Copying the values first lets the dictionary be changed while the loop runs.
                medias = _source.Medias.Values.ToArray();

                foreach (Media media in medias)
                {
                    if (!_isDisposed && media.Uri.StartsWith(path, StringComparison.OrdinalIgnoreCase))
                    {
                        media.SourceData.IsScanned = media.SourceData.IsDeleted = true;
                        _source.Medias.Remove(media.Uri);
                        _source.InspectorQueue.Enqueue(media);
                    }
                }
            }
        }

        /// <summary>
        /// The event args are cast to RenamedEventArgs, so this must only be called for Renamed
        /// events.
        /// </summary>
        private void MonitorRenamedFile(FileSystemEventArgs args)
        {
            string newFullPath = args.FullPath;
            string oldFullPath = ((RenamedEventArgs) args).OldFullPath;

            string oldUri = oldFullPath.Substring(3);
            string newUri = newFullPath.Substring(3);

            // Find the media with the old name
            Media media, m;
            lock (_source.Medias)
            {
                if (_isDisposed || !_source.Medias.TryGetValue(oldUri, out media))
                {
                    return;
                }
                _source.Medias.Remove(media.Uri);

                // Make sure there is no media with the same uri (otherwise File IO will delete 2 files for 1 media)
                if (!_source.Medias.TryGetValue(newUri, out m) && FileExists(newFullPath))
                {
                    media.Uri = newUri;
                    media.Filename = Path.GetFileName(newFullPath);
                    media.Filepath = new[] {Path.GetDirectoryName(newFullPath).Substring(3)};

                    _source.Medias.Add(newUri, media);
                }
                else
                {
                    media.SourceData.IsDeleted = true;
                }

                media.SourceData.IsScanned = true;
                _source.InspectorQueue.Enqueue(media);

                // Invalidate the media that was in the file tree to force progressive update of the tree
                _source.InvalidateMedia(media);
            }
        }

        private void MonitorRenameFolder(FileSystemEventArgs args)
        {
            // Assume that folder y:\folder is renamed, this will find all medias below y:\folder\ and move them below y:\newfolder\

            string newFullPath = args.FullPath;
            string oldFullPath = ((RenamedEventArgs) args).OldFullPath;

            // For example, renaming "y:\old" to "y:\new" turns the key "old\sub\a.jpg" into
            // "new\sub\a.jpg". The trailing backslash stops the match from reaching sibling
            // folders whose names start the same way.
            string oldPath = oldFullPath.Substring(3) + '\\';
            string newPath = newFullPath.Substring(3) + '\\';

            // Make a copy since we'll be changing the dictionary
            Media[] medias;
            lock (_source.Medias)
            {
                medias = _source.Medias.Values.ToArray();

                foreach (Media media in medias)
                {
                    if (!_isDisposed && media.Uri.StartsWith(oldPath, StringComparison.OrdinalIgnoreCase))
                    {
                        // Update the media URI
                        _source.Medias.Remove(media.Uri);
                        string newUri = newPath + media.Uri.Substring(oldPath.Length);

                        // If another media already holds the new key, the moved media is marked
                        // deleted and its key and path stay as they were.
                        if (_source.Medias.ContainsKey(newUri))
                        {
                            media.SourceData.IsDeleted = true;
                        }
                        else
                        {
                            media.Uri = newUri;
                            _source.Medias.Add(newUri, media);

                            // Update the media file path
                            string newFilepath = newPath.TrimEnd('\\');
                            string oldFilepath = oldPath.TrimEnd('\\');
                            // Filepath[0] holds the folder part without a trailing backslash. For
                            // example, "old\sub" becomes "new\sub".
                            media.Filepath[0] = newFilepath + media.Filepath[0].Substring(oldFilepath.Length);
                        }
                        media.SourceData.IsScanned = true;

                        _source.InspectorQueue.Enqueue(media);

                        // Invalidate the media that was in the file tree to force progressive update of the tree
                        _source.InvalidateMedia(media);
                    }
                }
            }
        }

        /// <summary>
        /// Covers both Created and Changed. A file that no longer exists is ignored, and any IO or
        /// access error drops the event without a retry.
        /// </summary>
        private void MonitorUpdatedFile(FileSystemEventArgs args)
        {
            try
            {
                string key = args.FullPath.Substring(3);
                var fileInfo = new FileInfo(args.FullPath);
                if (fileInfo.Exists)
                {
                    // Grab the media or create a new one
                    Media media;
                    lock (_source.Medias)
                    {
                        if (!_source.Medias.TryGetValue(key, out media))
                        {
                            // It is possible that a media already exists for this file, but the filename is different
                            // (for instance, photos extracted from an archive file via File Explorer have a random 7 char basename).
                            // No matching against the filename is done here.
                            media = _source.CreateNewMedia(args.FullPath);
                            // The new media goes in under its own Uri, so this relies on
                            // CreateNewMedia building the Uri the same way as the key above.
                            _source.Medias.Add(media.Uri, media);
                            _source.InvalidateMedia(media);
                        }

                        media.SourceData.IsScanned = true;
                    }

                    // We leave refreshing/loading up to MediaInspector
                    _source.InspectorQueue.Enqueue(media);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Takes every queued event in one batch under the lock, then handles them outside it, so
        /// the watcher thread is held up only for the copy.
        /// </summary>
        private void MonitorWorker()
        {
            var worklist = new List<FileSystemEventArgs>();
            while (!_isDisposed)
            {
                // Grab all items in the queue
                lock (_monitorQueue)
                {
                    // The loop also ends when the monitor is disposed, because Dispose pulses the
                    // queue.
                    while (_monitorQueue.Count == 0 && !_isDisposed)
                    {
                        Monitor.Wait(_monitorQueue);
                    }

                    worklist.AddRange(_monitorQueue);
                    _monitorQueue.Clear();
                }

                bool folderUpdated = false;
                for (int i = 0; i < worklist.Count && !_isDisposed; i++)
                {
                    FileSystemEventArgs args = worklist[i];

                    // Files and folders are told apart by whether the path has an extension, so a
                    // folder whose name contains a dot is handled as a file.
                    bool isFile = Path.HasExtension(args.FullPath);
                    switch (args.ChangeType)
                    {
                        case WatcherChangeTypes.Created:
                        case WatcherChangeTypes.Changed:
                        {
                            // We create the media early so that we can add related items like comments, votes, tags, etc.
                            if (isFile)
                            {
                                MonitorUpdatedFile(args);
                            }
                            else
                            {
                                folderUpdated = true;
                            }
                        }
                            break;
                        case WatcherChangeTypes.Deleted:
                        {
                            if (isFile)
                            {
                                MonitorDeletedFile(args);
                            }
                            else
                            {
                                MonitorDeletedFolder(args);
                            }
                        }
                            break;
                        case WatcherChangeTypes.Renamed:
                        {
                            if (isFile)
                            {
                                MonitorRenamedFile(args);
                            }
                            else
                            {
                                MonitorRenameFolder(args);
                                folderUpdated = true;
                            }
                        }
                            break;
                        // FileSystemWatcher reports a single change type per event, so this
                        // combination is not expected.
                        case WatcherChangeTypes.Created | WatcherChangeTypes.Deleted:
                        {
                            // This should never happen going by the documentation
                        }
                            break;
                    }

                    // Once folderUpdated is set, it stays true for the rest of the batch, so the
                    // event is raised again after every later item.
                    if (folderUpdated && FoldersUpdated != null)
                    {
                        FoldersUpdated(this, EventArgs.Empty);
                    }
                }
                worklist.Clear();
            }
        }

        #region Events & Callers

        internal event EventHandler FoldersUpdated;

        #endregion
    }

    #endregion
}
