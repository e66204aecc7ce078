/*
 * Represents a file in the lister, passing the path, an optional name and a thumbnail straight to
 * FileSystemListerEntry.
 */
using Telranix.Core;

namespace BRAVATRO.Shell.AldeTro.Models
{
    public class FileSystemListerFile : FileSystemListerEntry
    {
        public FileSystemListerFile(string path, string name = null, FileSystemThumbnail thumbnail = null) : base(path, name, thumbnail) { }
    }
}
