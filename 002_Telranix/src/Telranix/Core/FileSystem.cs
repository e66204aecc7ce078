/*
 * Defines the file-system contract and a base FileSystem that holds no entries, plus the entry
 * types that listings return. The base listing calls back at once with an empty collection and no
 * error, the synchronous listing throws, and file requests fail with FileNotFoundException. Each
 * entry derives its Name from Path on first read and caches it, and DisplayName falls back to that
 * Name.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranix.Core
{
    /// <summary>
    /// Subclasses override the virtual members; as a DispatcherObject, an instance is bound to the
    /// thread that created it.
    /// </summary>
    public class FileSystem : DispatcherObject, IFileSystem
    {
        public string Name { get; set; }
        public ImageSource Icon { get; set; }

        // Forward slash, as all path component are URI encoded before being sent to the server by a WebClient.
        // http://msdn.microsoft.com/en-us/library/aa645540(VS.71).aspx
        public static readonly char DirectorySeparator ='/';
        public static readonly string ParentFolder = "..";
        public static readonly string VolumeSeparator = "://";

        /// <summary>
        /// The callback runs before this method returns, with a null error, false and an empty
        /// result; searchPattern and searchFlags are not read.
        /// </summary>
        public virtual void GetFileSystemEntriesAsync(string path,
            Regex searchPattern, SearchFlags searchFlags, object userState,
            FileSystemResultEventHandler<FileSystemEntryCollection> callback)
        {
            callback(this, new FileSystemResultEventArgs<FileSystemEntryCollection>(null, false, userState) { Result = new FileSystemEntryCollection() });
        }

        /// <summary>
        /// This base version always throws InvalidOperationException, so listing works only through
        /// GetFileSystemEntriesAsync.
        /// </summary>
        public virtual FileSystemResult<FileSystemEntryCollection> GetFileSystemEntries(string path)
        {
            throw new InvalidOperationException("Async only");
        }

        /// <summary>
        /// A file system without files reports every path as not found, with a null result.
        /// </summary>
        public virtual void GetFileAsync<T>(string path, object userState, FileSystemResultEventHandler<T> callback) where T : Asset
        {
            callback(this, new FileSystemResultEventArgs<T>(new System.IO.FileNotFoundException(path), false, userState));
        }

        /// <summary>
        /// Unlike GetFileAsync, the error comes back inside the result, with the requested path as
        /// its message.
        /// </summary>
        public virtual FileSystemResult<T> GetFile<T>(string path) where T : Asset
        {
            return new FileSystemResult<T>(new System.IO.FileNotFoundException(path));
        }
    }

    /// <summary>
    /// The operations of a file system that FileManager reaches through its groups.
    /// </summary>
    public interface IFileSystem
    {
        void GetFileSystemEntriesAsync(string path, Regex searchPattern, SearchFlags searchFlags, object userState, FileSystemResultEventHandler<FileSystemEntryCollection> callback);
        FileSystemResult<FileSystemEntryCollection> GetFileSystemEntries(string path);
        void GetFileAsync<T>(string path, object userState, FileSystemResultEventHandler<T> callback) where T : Asset;
        FileSystemResult<T> GetFile<T>(string path) where T : Asset;
    }

    public class FileSystemEntry
    {
        private string _name;
        private string _displayName;

        #region Fields
        public System.Guid Guid { get; set; }
        public string Path { get; set; }
        public bool IsDirectory { get; set; }
        public bool IsHidden { get; set; }
        public bool IsSystem { get; set; }
        public ImageSource Icon { get; set; }

        public string Name
        {
            get
            {
                // The name is computed once and cached in _name. A Path with neither '/' nor ':'
                // leaves _name null, so the search runs again on every read. Path must be set
                // unless Name was assigned. For example, "photos/a.jpg" gives "a.jpg".
                if (_name == null)
                {
                    var id = this.Path.LastIndexOf('/');
                    if (id != -1) _name = this.Path.Substring(id + 1);
                    else
                    {
                        // This branch is reached only when Path has no '/'; it takes the text
                        // after the first ':', so "disk:a.jpg" gives "a.jpg".
                        id = this.Path.IndexOf(':');
                        if (id != -1)
                            _name = this.Path.Substring(id + 1);
                    }
                }
                return _name;
            }
            set { _name = value; }
        }

        public string DisplayName
        {
            // An explicit display name wins; otherwise the derived Name is used, which may be
            // null.
            get { return _displayName??Name; }
            set { _displayName = value;}
        }

        public FileSystemThumbnail Thumbnail { get; set; }
        #endregion
    }

    public class FileSystemEntryCollection : List<FileSystemEntry>
    {

    }

    public class FileSystemDirectory : FileSystemEntry
    {
        public FileSystemDirectory()
        {
            IsDirectory = true;
        }
    }

    public class ImageFileSystemEntry : FileSystemEntry
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public string Copyright { get; set; }
    }

    public class TextFileSystemEntry : FileSystemEntry
    {
        public string Text { get; set; }
    }
}
