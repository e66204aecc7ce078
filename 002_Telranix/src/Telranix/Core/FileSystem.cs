using System.Collections.Generic;
using System.Windows.Media;

namespace Telranix.Core
{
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
                // The name is derived once and cached; setting Name overrides it.
                if (_name == null)
                {
                    // Only forward slashes are treated as separators; with none, the text after
                    // the first colon is used, and with neither the name stays null and is
                    // recomputed on each read.
                    var id = this.Path.LastIndexOf('/');
                    if (id != -1) _name = this.Path.Substring(id + 1);
                    else
                    {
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
            // Falls back to Name when no display name is set, so it can also be null.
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
