/*
 * Serves directory listings and asset files from the local disk. Incoming paths use
 * FileSystem.DirectorySeparator, get the root path prepended by plain concatenation, and are
 * turned into platform paths by GetLocalPath. Listed entries go the other way: they lose the
 * root's length and have their separators converted back. Two paths are special: "computer" lists
 * the drives, and an empty path lists the user profile, the computer entry and the desktop
 * contents. The async methods do their work synchronously and call the callback before returning.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace Telranix.Core
{
    public class LocalFileSystem : FileSystem
    {
        /// <summary>
        /// Matched against the root-prefixed path, so with an empty root the path "computer" lists
        /// the drives.
        /// </summary>
        private const string Computer = "computer";
        private const bool LargeIcon = false;
        /// <summary>
        /// Prepended without adding a separator, so it needs a trailing separator for a request
        /// such as "a.png" to land inside it. Entry paths drop this many leading characters of each
        /// full name.
        /// </summary>
        private string _rootPath;

        public LocalFileSystem(string rootPath = "")
        {
            _rootPath = rootPath;
            // The icon shown for this file system is the small desktop icon, or null if the shell
            // lookup fails.
            Icon = ShellHelper.GetIconImage(System.Environment.SpecialFolder.Desktop, LargeIcon);
        }
        
        public string RootPath
        {
            get { return _rootPath; }
        }

        #region GetLocalPath
        public static string GetLocalPath(string path)
        {
            // Each FileSystem.DirectorySeparator becomes the platform separator. A bare drive such
            // as "C:" gets a trailing backslash, because on Windows "C:" alone means that drive's
            // current directory, not its root.
            string localPath = path.Replace(FileSystem.DirectorySeparator, System.IO.Path.DirectorySeparatorChar);
            if (localPath.EndsWith(":"))
            {
                localPath += '\\';
            }
            return localPath;
        }
        #endregion

        #region GetFileSystemEntriesAsync
        /// <summary>
        /// type 0 lists files and directories, 1 only files, 2 only directories, and any other
        /// value lists nothing. The error is always null, so unreadable directories give an empty
        /// collection rather than a failure.
        /// </summary>
        private FileSystemResult<FileSystemEntryCollection> GetFileSystemEntries(string path, object userState, int type)
        {
            #region code
            path = _rootPath + path;
            FileSystemEntryCollection results = new FileSystemEntryCollection();

            if (path == Computer)
            {
                // drives
                foreach (System.IO.DriveInfo driveInfo in System.IO.DriveInfo.GetDrives())
                {
                    // Drive names like "C:\" are cut to "C:", which GetLocalPath turns back into
                    // "C:\" when that entry is opened.
                    FileSystemDirectory directory = new FileSystemDirectory() 
                    { 
                        Path = driveInfo.Name.Substring(0, 2),
                        DisplayName = ShellHelper.GetDisplayName(driveInfo.Name),
                        Icon = ShellHelper.GetIconImage(driveInfo.Name, true), // shell do not render small icon with quality
                    };
                    results.Add(directory);
                }
            }
            else if (string.IsNullOrEmpty(path))
            {
                // personal directory
                System.IO.DirectoryInfo homeInfo = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));
                // This entry carries the profile's absolute path, not a path relative to the root.
                results.Add(new FileSystemDirectory() 
                { 
                    Path = homeInfo.FullName,
                    DisplayName = ShellHelper.GetDisplayName(System.Environment.SpecialFolder.UserProfile),
                    Icon = ShellHelper.GetIconImage(homeInfo.FullName, LargeIcon)
                });

                // computer
                results.Add(new FileSystemDirectory()
                {
                    Path = Computer,
                    DisplayName = ShellHelper.GetDisplayName(System.Environment.SpecialFolder.MyComputer),
                    Icon = ShellHelper.GetIconImage(System.Environment.SpecialFolder.MyComputer, LargeIcon)
                });

                // The desktop's own entries follow the profile and computer entries.
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                GetEntries(path, type, results);
            }
            else
            {
                // other directory
                string localPath = GetLocalPath(path);
                GetEntries(localPath, type, results);
            }

            return new FileSystemResult<FileSystemEntryCollection>(null, results);
            #endregion
        }

        private void GetEntries(string localPath, int type, FileSystemEntryCollection collection)
        {
            #region code
            System.IO.DirectoryInfo localInfo = new System.IO.DirectoryInfo(localPath);
            System.IO.FileSystemInfo[] entryArray;
            try // avoid generating exceptions when try to get directories with no permission
            {
                switch (type)
                {
                    case 0: // ALL
                        entryArray = localInfo.GetFileSystemInfos();
                        break;
                    case 1: // FILE
                        entryArray = localInfo.GetFiles();
                        break;
                    case 2: // DIRECTORY
                        entryArray = localInfo.GetDirectories();
                        break;
                    default:
                        entryArray = null;
                        break;
                }
            }
            catch (System.Exception)
            {
                // Any failure, including a directory that does not exist, leaves the listing empty
                // without reporting an error.
                entryArray = null;
            }

            if (entryArray != null)
            {
                // Matches a full name that ends in a dot and one of the listed extensions,
                // preceded by at least one non-space character; the (?i) makes the extension
                // case-insensitive. "a\B.JPG" matches, "a.jpgx" does not.
                Regex pattern = new Regex(@"([^\s]+(\.(?i)(jpg|jpeg|png|bmp|tif|tiff|gif))$)");
                foreach (System.IO.FileSystemInfo entryInfo in entryArray)
                {
                    FileSystemEntry entry = null;
                    if (pattern.IsMatch(entryInfo.FullName))
                    {
                        int width, height;
                        // If the pixel size cannot be read, the entry still becomes an image
                        // entry, with width and height 0.
                        if (!BitmapHelper.TryGetPixelSize(new System.Uri(entryInfo.FullName), out width, out height))
                        {
                            width = 0;
                            height = 0;
                        }
                        // The path drops the root's characters and swaps platform separators for
                        // FileSystem.DirectorySeparator, the reverse of GetLocalPath. The
                        // thumbnail is built from the full local name.
                        entry = new ImageFileSystemEntry()
                        {
                            Path = entryInfo.FullName.Substring(_rootPath.Length).Replace(System.IO.Path.DirectorySeparatorChar, FileSystem.DirectorySeparator),
                            Name = entryInfo.Name,
                            DisplayName = ShellHelper.GetDisplayName(entryInfo.Name),
                            IsDirectory = (entryInfo is System.IO.DirectoryInfo),
                            IsHidden = ((entryInfo.Attributes & System.IO.FileAttributes.Hidden) != 0),
                            IsSystem = ((entryInfo.Attributes & System.IO.FileAttributes.System) != 0),
                            Icon = ShellHelper.GetIconImage(entryInfo.FullName, LargeIcon),
                            Thumbnail = new LocalFileSystemThumbnail(entryInfo.FullName),
                            Width = width,
                            Height = height
                        };
                    }
                    else
                    {
                        // Non-image entries get the same fields but no size or thumbnail.
                        entry = new FileSystemEntry()
                        {
                            Path = entryInfo.FullName.Substring(_rootPath.Length).Replace(System.IO.Path.DirectorySeparatorChar, FileSystem.DirectorySeparator),
                            Name = entryInfo.Name,
                            DisplayName = ShellHelper.GetDisplayName(entryInfo.Name),
                            IsDirectory = (entryInfo is System.IO.DirectoryInfo),
                            IsHidden = ((entryInfo.Attributes & System.IO.FileAttributes.Hidden) != 0),
                            IsSystem = ((entryInfo.Attributes & System.IO.FileAttributes.System) != 0),
                            Icon = ShellHelper.GetIconImage(entryInfo.FullName, LargeIcon),
                        };
                    }

                    collection.Add(entry);
                }
            }
            #endregion
        }

        public override void GetFileSystemEntriesAsync(string path, Regex searchPattern, SearchFlags searchFlags, object userState, FileSystemResultEventHandler<FileSystemEntryCollection> callback)
        {
            #region code
            // Lists with type 0 and invokes the callback on the calling thread before this method
            // returns.
            FileSystemResult<FileSystemEntryCollection> result = GetFileSystemEntries(path, userState, 0);
            callback(this, new FileSystemResultEventArgs<FileSystemEntryCollection>(result.Error, false, userState, result.Result));
            #endregion
        }
        #endregion

        public override FileSystemResult<FileSystemEntryCollection> GetFileSystemEntries(string path)
        {
            // Returns the listing directly with type 0, so its error is always null.
            return GetFileSystemEntries(path, null, 0);
        }

        #region GetFile
        public override void GetFileAsync<T>(string path, object userState, FileSystemResultEventHandler<T> callback)
        {
            #region code
            path = _rootPath + path;
            string localPath = GetLocalPath(path);
            if (System.IO.File.Exists(localPath))
            {
                // The asset type is chosen by exact type match, so T must be FSPhoto, FSClipart or
                // FSTemplate itself. Any other T throws NotSupportedException synchronously
                // instead of reaching the callback, but only when the file exists.
                if (typeof(T) == typeof(FSPhoto))
                    callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSPhoto(localPath) as T));
                else if (typeof(T) == typeof(FSClipart))
                    callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSClipart(localPath) as T));
                else if (typeof(T) == typeof(FSTemplate))
                    callback(this, new FileSystemResultEventArgs<T>(null, false, userState, new FSTemplate(localPath) as T));
                else
                    throw new System.NotSupportedException();
            }
            else
            {
                // The missing file is reported with the root-prefixed path, not the local one.
                callback(this, new FileSystemResultEventArgs<T>(new System.IO.FileNotFoundException(path), false, userState));
            }
            #endregion
        }

        public override FileSystemResult<T> GetFile<T>(string path)
        {
            #region code
            path = _rootPath + path;
            string localPath = GetLocalPath(path);
            if (System.IO.File.Exists(localPath))
            {
                // Same exact-type mapping as GetFileAsync: an unsupported T throws only if the
                // file exists, while a missing file returns an error result.
                if (typeof(T) == typeof(FSPhoto))
                    return new FileSystemResult<T>(null, new FSPhoto(localPath) as T);
                else if (typeof(T) == typeof(FSClipart))
                    return new FileSystemResult<T>(null, new FSClipart(localPath) as T);
                else if (typeof(T) == typeof(FSTemplate))
                    return new FileSystemResult<T>(null, new FSTemplate(localPath) as T);
                else
                    throw new System.NotSupportedException();
            }
            else
            {
                return new FileSystemResult<T>(new System.IO.FileNotFoundException(path));
            }
            #endregion
        }
        #endregion
    }
}
