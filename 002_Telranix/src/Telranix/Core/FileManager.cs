/*
 * Routes path-based requests to file system groups registered under a drive name. A path is split
 * at the first FileSystem.VolumeSeparator into a drive and a remainder; the drive must name a
 * registered group, which receives the remainder. An unknown drive gives a FileNotFoundException
 * instead. The overloads taking a System.Action pass it as the user state and complete through
 * OnGetFile or OnFileSystemEntriesCompleted, which cast it back and wrap the arguments in a
 * FileSystemResult.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Telranix.Core
{
    public class FileManager
    {
        /// <summary>
        /// Initialization
        /// </summary>
        public FileManager()
        {
            // The local file system is the first member of the "file" group, so that group's icon
            // in the root listing comes from it.
            LocalFileSystem localFileSystem = new LocalFileSystem() { Name = StringTable.LocalFileSystem_Desktop };
            this.AddFileSystem(localFileSystem, "file");
        }

        /// <summary>
        /// Returns null, not an empty group, for a name never passed to AddFileSystem.
        /// </summary>
        public FileSystemGroup GetFileSystems(string assignName)
        {

            FileSystemGroup group;
            if (_fsDict.TryGetValue(assignName, out group))
            {
                return group;
            }
            return null;
        }

        public void AddFileSystem(FileSystem fileSystem, string assignName)
        {
            FileSystemGroup fsGroup;
            // A group is created on the first use of an assign name and takes that name as its
            // display name too. Later file systems under the same name join it, so every stored
            // group holds at least one member.
            if (!_fsDict.TryGetValue(assignName, out fsGroup))
            {
                fsGroup = new FileSystemGroup()
                {
                    AssignName = assignName,
                    Name = assignName
                };
                _fsDict.Add(assignName, fsGroup);
            }
            fsGroup.Add(fileSystem);
        }

        public FileSystemResult<T> GetFile<T>(string path) where T : Asset
        {
            string drive, directoryPath;
            FileSystemGroup group;

            // path must not be null, because TrySplitPath calls IndexOf on it directly.
            if (TrySplitPath(path, out drive, out directoryPath) && _fsDict.TryGetValue(drive, out group))
            {
                return group.GetFile<T>(directoryPath);
            }
            else
            {
                return new FileSystemResult<T>(new System.IO.FileNotFoundException(path));
            }
        }

        public void GetFileAsync<T>(string path, object userState, FileSystemResultEventHandler<T> callback) where T : Asset
        {
            string drive, directoryPath;
            FileSystemGroup group;

            if (TrySplitPath(path, out drive, out directoryPath) && _fsDict.TryGetValue(drive, out group))
            {
                group.GetFileAsync<T>(directoryPath, userState, callback);
            }
            else
            {
                // The failure is reported by calling the callback, with cancelled false, before
                // this method returns.
                callback(this, new FileSystemResultEventArgs<T>(new System.IO.FileNotFoundException(), false, userState));
            }
        }

        public void GetFileAsync<T>(string path, System.Action<FileSystemResult<T>> callback) where T : Asset
        {
            // The caller's Action travels as the user state, and OnGetFile<T> unpacks it when the
            // group completes.
            this.GetFileAsync<T>(path, callback, OnGetFile<T>);
        }

        public void GetFileSystemEntriesAsync(
            string path,
            object userState,
            Regex searchPattern,
            SearchFlags searchFlags,
            FileSystemResultEventHandler<FileSystemEntryCollection> callback
            )
        {
            // An empty or null path is the root, which lists every registered group instead of
            // asking a file system.
            if (!string.IsNullOrEmpty(path))
            {
                string drive, directoryPath;
                FileSystemGroup group;

                if (TrySplitPath(path, out drive, out directoryPath) && _fsDict.TryGetValue(drive, out group))
                {
                    group.GetFileSystemEntriesAsync(
                        directoryPath,
                        searchPattern,
                        searchFlags,
                        userState,
                        callback
                        );
                }
                else
                {
                    callback(this, new FileSystemResultEventArgs<FileSystemEntryCollection>(new System.IO.FileNotFoundException(), false, userState));
                }
            }
            else
            {
                FileSystemResult<FileSystemEntryCollection> result = new FileSystemResult<FileSystemEntryCollection>(null, new FileSystemEntryCollection());

                foreach (KeyValuePair<string, FileSystemGroup> fsPair in _fsDict)
                {
                    // Each group appears as a directory whose path is its assign name, so passing
                    // that path back selects the group. Its icon comes from the group's first file
                    // system.
                    result.Result.Add(new FileSystemEntry() { IsDirectory = true, Path = fsPair.Value.AssignName, Name = fsPair.Value.Name, Icon = fsPair.Value[0].Icon });
                }
                callback(this, new FileSystemResultEventArgs<FileSystemEntryCollection>(result.Error, false, userState) { Result = result.Result });
            }
        }

        private bool TrySplitPath(string path, out string drive, out string directoryPath)
        {
            // The drive is the text before the first separator, and the remainder is the text
            // after it, skipping the separator's whole length. With no separator, the entire path
            // is the drive and the remainder is empty; this succeeds only for a non-empty path, so
            // "file" alone addresses the root of the file group.
            int indexOfVolumeSeparator = path.IndexOf(FileSystem.VolumeSeparator);
            if (indexOfVolumeSeparator != -1)
            {
                drive = path.Substring(0, indexOfVolumeSeparator);
                directoryPath = path.Substring(indexOfVolumeSeparator + FileSystem.VolumeSeparator.Length);
                return true;
            }
            else
            {
                drive = path;
                directoryPath = "";
                return !string.IsNullOrEmpty(drive);
            }
        }

        private void OnGetFile<T>(object sender, FileSystemResultEventArgs<T> e) where T : Asset
        {
            // Relies on the user state being the Action set by the matching overload. Any other
            // object casts to null, and invoking it throws.
            System.Action<FileSystemResult<T>> callback = e.UserState as System.Action<FileSystemResult<T>>;
            callback(new FileSystemResult<T>(e.Error, e.Result));
        }

        private void OnFileSystemEntriesCompleted(object sender, FileSystemResultEventArgs<FileSystemEntryCollection> e)
        {
            System.Action<FileSystemResult<FileSystemEntryCollection>> callback = e.UserState as System.Action<FileSystemResult<FileSystemEntryCollection>>;
            callback(new FileSystemResult<FileSystemEntryCollection>(e.Error, e.Result));
        }

        public void GetFileSystemEntriesAsync(string path, System.Action<FileSystemResult<FileSystemEntryCollection>> callback)
        {
            // The four wrappers differ only in whether they supply a null search pattern or
            // SearchFlags.Default.
            GetFileSystemEntriesAsync(path, callback, null, SearchFlags.Default, OnFileSystemEntriesCompleted);
        }

        public void GetFileSystemEntriesAsync(string path, Regex searchPattern, System.Action<FileSystemResult<FileSystemEntryCollection>> callback)
        {
            GetFileSystemEntriesAsync(path, callback, searchPattern, SearchFlags.Default, OnFileSystemEntriesCompleted);
        }
        
        public void GetFileSystemEntriesAsync(string path, Regex searchPattern, SearchFlags searchFlags, System.Action<FileSystemResult<FileSystemEntryCollection>> callback)
        {
            GetFileSystemEntriesAsync(path, callback, searchPattern, searchFlags, OnFileSystemEntriesCompleted);
        }

        public void GetFileSystemEntriesAsync(string path, SearchFlags searchFlags, System.Action<FileSystemResult<FileSystemEntryCollection>> callback)
        {
            GetFileSystemEntriesAsync(path, callback, null, searchFlags, OnFileSystemEntriesCompleted);
        }

        /// <summary>
        /// Keyed by assign name with the default ordinal, case-sensitive comparer, so "File" and
        /// "file" are separate drives.
        /// </summary>
        private Dictionary<string, FileSystemGroup> _fsDict = new Dictionary<string, FileSystemGroup>();
    }
}
