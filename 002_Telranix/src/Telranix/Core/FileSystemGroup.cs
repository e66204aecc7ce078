/*
 * Presents a list of file systems as one named volume whose entry paths are prefixed with
 * AssignName and the volume separator. The synchronous methods loop over the children in order and
 * stop or skip as each result comes in. The asynchronous methods build a Request, register every
 * child in it, then start one call per child with the Request passed as user state. Each
 * completion comes back through a handler that stores the child's result with SetFinish, and only
 * the one call that SetFinish answers true merges the stored results and invokes the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;

namespace Telranix.Core
{
    public class FileSystemGroup : List<FileSystem>
    {
        public string AssignName { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Holds the state for one asynchronous call, shared by all child completions: one result
        /// slot per file system, a count of reports and a flag that makes completion fire once.
        /// </summary>
        public class Request<T>
        {
            int _finishCount;
            bool _finished;
            /// <summary>
            /// Keyed by file system; a slot holds default(T) until that child reports.
            /// </summary>
            Dictionary<FileSystem, T> _status = new Dictionary<FileSystem, T>();

            public object UserState { get; set; }
            public FileSystemResultEventHandler<T> Callback { get; set; }

            public FinishStrategy FinishStrategy { get; set; }

            public Regex Regex { get; set; }
            public SearchFlags SearchFlags { get; set; }

   
            public Dictionary<FileSystem, T> FileSystems
            {
                get { return _status; }
            }

            public void AddFileSystem(FileSystem fs)
            {
                // Dictionary.Add throws ArgumentException if the same file system instance is
                // added twice, so a group must not hold one child twice.
                _status.Add(fs, default(T));
            }

            /// <summary>
            /// Stores the result and reports true once, when the request completes. Under AnyNotNull it
            /// completes once any stored result is non-null, and under Any on the first completion.
            /// Otherwise it waits until every file system has reported.
            /// </summary>
            public bool SetFinish(FileSystem fs, T result)
            {
                _status[fs] = result;
                // The count grows even after completion, so late reports are still recorded in the
                // dictionary.
                _finishCount++;

                // Once finished, later reports return false, which keeps the callback from running
                // a second time.
                if (_finished)
                    return false;

                if (FinishStrategy == FinishStrategy.AnyNotNull)
                {
                    // If every report so far is null, this falls through to the count check, so
                    // with two file systems that both return null the second call still completes
                    // the request.
                    if (_status.Values.Any(b => b != null))
                        return _finished = true;
                }
                else if (FinishStrategy == FinishStrategy.Any)
                {
                    return _finished = true;
                }

                // Example: with three file systems under a strategy other than Any or AnyNotNull,
                // the first two calls return false and the third returns true.
                if (_finishCount == FileSystems.Count)
                    return _finished = true;

                return false;
            }
        }

        #region GetFileSystemEntries

        public void GetFileSystemEntriesAsync(string path, Regex searchPattern, SearchFlags searchFlags, object userState, FileSystemResultEventHandler<FileSystemEntryCollection> callback)
        {
            // FinishStrategy is left at its default value, so completion follows whatever that
            // value selects in SetFinish.
            var request = new Request<FileSystemEntryCollection>
            {
                UserState = userState,
                Callback = callback,
                Regex = searchPattern,
                SearchFlags = searchFlags,
            };

            // Every child is registered before any call starts, so a child that completes at once
            // is counted against the full set rather than a partial one.
            foreach (FileSystem child in this)
            {
                request.AddFileSystem(child);
            }

            foreach (FileSystem child in this)
            {
                // The request travels as user state so OnFileSystemCompleted can recover it and
                // the caller's own state.
                child.GetFileSystemEntriesAsync(path, searchPattern, searchFlags, request, OnFileSystemCompleted);
            }
        }



        /// <summary>
        /// Children that fail are skipped and only the first error is kept; the result carries both
        /// that error and the entries from the children that succeeded.
        /// </summary>
        public FileSystemResult<FileSystemEntryCollection> GetFileSystemEntries(string path, Regex searchPattern)
        {
            var result = new FileSystemEntryCollection();
            Exception error = null;

            foreach (FileSystem child in this)
            {
                var r = child.GetFileSystemEntries(path);

                if (r.HasError)
                {
                    if (error == null)
                        error = r.Error;

                    continue;
                }

                // This filtered sequence is enumerated twice, once to prefix paths and once by
                // AddRange; the filter tests Name, which the prefix does not change, so both
                // passes see the same entries.
                var collection = searchPattern == null ? r.Result : r.Result.Where(x => searchPattern.IsMatch(x.Name));

                foreach (FileSystemEntry entry in collection)
                {
                    entry.Path = AssignName + FileSystem.VolumeSeparator + entry.Path;
                }

                result.AddRange(collection);
            }

            return new FileSystemResult<FileSystemEntryCollection>(error, result);
        }

        void OnFileSystemCompleted(object sender, FileSystemResultEventArgs<FileSystemEntryCollection> e)
        {
            var request = e.UserState as Request<FileSystemEntryCollection>;
            var fs = sender as FileSystem;

            // Only the call that completes the request merges and filters; other completions just
            // store their result.
            if (request.SetFinish(fs, e.Result))
            {
                var output = new FileSystemEntryCollection();
                var outputRemove = new FileSystemEntryCollection();

                foreach (FileSystemEntryCollection c in request.FileSystems.Values)
                {
                    output.AddRange(c);
                }

                var flags = request.SearchFlags;
                var pattern = request.Regex;
                foreach (var entry in output)
                {
                    // Directories are dropped under IgnoreDirectories. Under IgnoreFiles only
                    // directories remain, with no system, hidden or pattern test. Otherwise a file
                    // is dropped if it is system or hidden under the matching flag, or if its
                    // unprefixed path fails the pattern. Directories are never tested against the
                    // pattern.
                    if ((flags & SearchFlags.IgnoreDirectories) == SearchFlags.None || !entry.IsDirectory)
                    {
                        if ((flags & SearchFlags.IgnoreFiles) != SearchFlags.None)
                        {
                            if (!entry.IsDirectory)
                                continue;
                        }
                        else if (!entry.IsDirectory && ((((flags & SearchFlags.IgnoreSystemFiles) != SearchFlags.None) && entry.IsSystem) || (((flags & SearchFlags.IgnoreHiddenFiles) != SearchFlags.None) && entry.IsHidden) || ((pattern != null) && (entry.Path != null) && !pattern.IsMatch(entry.Path))))
                        {
                            continue;
                        }
                        // This changes the entry objects themselves, which are the same ones held
                        // in the request's stored collections.
                        entry.Path = AssignName + FileSystem.VolumeSeparator + entry.Path;
                        outputRemove.Add(entry);
                    }
                }
                request.Callback(this, new FileSystemResultEventArgs<FileSystemEntryCollection>(null, false, request.UserState) { Result = outputRemove });
            }
        }

        #endregion

        #region GetFile

        /// <summary>
        /// Returns the first child result without an error, in list order; an empty group or one
        /// where every child fails gives a FileNotFoundException carrying the path.
        /// </summary>
        public FileSystemResult<T> GetFile<T>(string path) where T : Asset
        {
            foreach (FileSystem child in this)
            {
                var result = child.GetFile<T>(path);

                if (result.HasError == false)
                    return result;
            }

            return new FileSystemResult<T>(new FileNotFoundException(path));
        }

        public void GetFileAsync<T>(string path, object userState, FileSystemResultEventHandler<T> callback) where T : Asset
        {
            var request = new Request<T>
            {
                UserState = userState,
                Callback = callback,
                FinishStrategy = FinishStrategy.AnyNotNull,
            };

            foreach (FileSystem child in this)
            {
                request.AddFileSystem(child);
            }

            foreach (FileSystem child in this)
            {
                child.GetFileAsync<T>(path, request, OnFileSystemFileCompleted<T>);
            }
        }

        void OnFileSystemFileCompleted<T>(object sender, FileSystemResultEventArgs<T> e)
        {
            var request = e.UserState as Request<T>;
            var fs = sender as FileSystem;

            if (request.SetFinish(fs, e.Result))
            {
                // Slots of children that have not reported still hold default(T), so the scan
                // returns the first non-null value it finds.
                foreach (T result in request.FileSystems.Values)
                {
                    if (result != null)
                    {
                        request.Callback(this, new FileSystemResultEventArgs<T>(null, false, request.UserState) { Result = result });
                        return;
                    }
                }

                // Reached when every child has reported and each result was null.
                request.Callback(this, new FileSystemResultEventArgs<T>(new FileNotFoundException(), false, request.UserState));
            }
        }
        #endregion
    }
}
