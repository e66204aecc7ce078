using System;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranix.Core
{
    public class FileSystem : DispatcherObject, IFileSystem
    {
        public string Name { get; set; }
        public ImageSource Icon { get; set; }

        // Forward slash, as all path component are URI encoded before being sent to the server by a WebClient.
        // http://msdn.microsoft.com/en-us/library/aa645540(VS.71).aspx
        public static readonly char DirectorySeparator ='/';
        public static readonly string ParentFolder = "..";
        public static readonly string VolumeSeparator = "://";

        public virtual void GetFileSystemEntriesAsync(string path,
            Regex searchPattern, SearchFlags searchFlags, object userState,
            FileSystemResultEventHandler<FileSystemEntryCollection> callback)
        {
            callback(this, new FileSystemResultEventArgs<FileSystemEntryCollection>(null, false, userState) { Result = new FileSystemEntryCollection() });
        }

        public virtual FileSystemResult<FileSystemEntryCollection> GetFileSystemEntries(string path)
        {
            throw new InvalidOperationException("Async only");
        }
    }
}
