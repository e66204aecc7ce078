/*
 * Models a directory node in a lazily loaded file browser tree. Its children are fetched
 * asynchronously from a FileManager the first time SubEntries is read, or again on Refresh. They
 * are split into child directory nodes and FileSystemListerFile items that carry thumbnails and
 * image or text metadata. IsBusy tracks a pending fetch, and Parent walks upward by trimming the
 * path.
 */
using System;
using System.Linq;
using Telranix.Controls;
using Telranix.Core;
using System.Text.RegularExpressions;
using Telranix.AldeTro.Data;
using BRAVATRO.Shell.AldeTro.ViewModels;

namespace BRAVATRO.Shell.AldeTro.Models
{
    public class FileSystemListerDirectory : FileSystemListerEntry, Telranix.Controls.IListerDirectory
    {
        /// <summary>
        /// Set by the constructor for children created during population; otherwise it is built on
        /// the first read of Parent and cached here.
        /// </summary>
        internal Telranix.Controls.IListerDirectory _parent;
        private Telranix.Controls.ListerEntryCollection _subEntries;
        /// <summary>
        /// The pattern and flags go to every fetch and are handed on to each child and parent node
        /// this directory creates.
        /// </summary>
        private System.Text.RegularExpressions.Regex _searchPattern;
        protected Telranix.Core.FileManager _fileManager;
        private Telranix.Core.SearchFlags _flags;

        public FileSystemListerDirectory(Telranix.Core.FileManager fileManager, string path, System.Text.RegularExpressions.Regex searchPattern = null, Telranix.Core.SearchFlags searchFlags = Telranix.Core.SearchFlags.None, string name = null, Telranix.Controls.IListerDirectory parent = null)
            : base(path, name, null)
        {
            _flags = searchFlags;
            _fileManager = fileManager;
            _searchPattern = searchPattern;
            _parent = parent;
        }

        public bool IsRoot
        {
            get
            {
                return string.IsNullOrEmpty(this.Path);
            }
        }

        public Telranix.Controls.IListerDirectory Parent
        {
            get
            {
                if (IsRoot)
                {
                    return null;
                }
                // A parent is built only when none was supplied, and the cached instance is
                // returned on later reads.
                if (_parent == null)
                {
                    int lastSeparator = base.Path.LastIndexOf(FileSystem.DirectorySeparator);
                    int volumeSeparator = base.Path.IndexOf(FileSystem.VolumeSeparator);
                    if ((lastSeparator != -1) && (lastSeparator != (volumeSeparator + 2)))
                    {
                        _parent = new FileSystemListerDirectory(this._fileManager, base.Path.Substring(0, lastSeparator), this._searchPattern, this._flags, null, null);
                    }
                    else
                    {
                        _parent = new FileSystemListerDirectory(this._fileManager, (volumeSeparator == -1) ? null : base.Path.Substring(0, volumeSeparator), this._searchPattern, this._flags, null, null);
                    }
                    // The parent path is everything before the last DirectorySeparator, so
                    // A<sep>B<sep>C gives A<sep>B. With no separator, the parent is a root node
                    // with a null path. The new node has no cached parent of its own, so walking
                    // upward repeats this trimming at each level.
                    if (lastSeparator != -1)
                    {
                        _parent = new FileSystemListerDirectory(this._fileManager, base.Path.Substring(0, lastSeparator), this._searchPattern, this._flags, null, null);
                    }
                    else
                    {
                        _parent = new FileSystemListerDirectory(this._fileManager, null, this._searchPattern, this._flags, null, null);
                    }
                }
                return _parent;
            }
        }

        public Telranix.Controls.ListerEntryCollection SubEntries
        {
            get
            {
                // The first read returns an empty collection at once and starts the fetch, so
                // entries appear later when the callback fills it.
                if (_subEntries == null)
                {
                    _subEntries = new Telranix.Controls.ListerEntryCollection();
                    this.PopulateSubEntries();
                }
                return _subEntries;
            }
        }

        /// <summary>
        /// An existing collection is cleared and reused rather than replaced, so anyone already
        /// holding SubEntries sees the reload.
        /// </summary>
        public void Refresh()
        {
            if (_subEntries != null)
            {
                _subEntries.Clear();
            }
            else
            {
                _subEntries = new ListerEntryCollection();
            }
            this.PopulateSubEntries();
        }

        private void PopulateSubEntries()
        {
            // IsBusy returns to false in the callback whether or not the fetch failed. On error
            // nothing is added.
            IsBusy = true;
            _fileManager.GetFileSystemEntriesAsync(this.Path, this._searchPattern, this._flags, r => 
            {
                IsBusy = false;
                if (!r.HasError)
                {
                    // Directories are added before files, so they come first whatever order the
                    // results arrive in.
                    foreach (FileSystemEntry entry in r.Result.Where(e => e.IsDirectory))
                    {
                        _subEntries.Add(new FileSystemListerDirectory(_fileManager, entry.Path, this._searchPattern, this._flags, entry.Name, this) { Icon = entry.Icon, DisplayName = entry.DisplayName });
                    }
                    FileSystemListerFile file;
                    foreach (FileSystemEntry entry2 in r.Result.Where(e => !e.IsDirectory))
                    {
                        file = new FileSystemListerFile(entry2.Path, entry2.Name, entry2.Thumbnail) { DisplayName = entry2.DisplayName, Guid = entry2.Guid, Icon = entry2.Icon };
                        // Only template and paper-kind thumbnails supply a Visual.
                        if (entry2.Thumbnail is TemplateThumbnail)
                        {
                            file.Visual = ((TemplateThumbnail)entry2.Thumbnail).GetVisual();
                        }
                        else if (entry2.Thumbnail is PaperKindThumbnail)
                        {
                            file.Visual = ((PaperKindThumbnail)entry2.Thumbnail).GetVisual();
                        }
                        this._subEntries.Add(file);

                        if (entry2 is ImageFileSystemEntry)
                        {
                            file.Width = ((ImageFileSystemEntry)entry2).Width;
                            file.Height = ((ImageFileSystemEntry)entry2).Height;
                            file.Copyright = ((ImageFileSystemEntry)entry2).Copyright;
                        }
                        if (entry2 is TextFileSystemEntry)
                        {
                            file.Copyright = ((TextFileSystemEntry)entry2).Text;
                        }
                    }
                }
            });
        }

        public override bool IsDirectory
        {
            get
            {
                return true;
            }
        }

        private bool _isBusy = false;
        /// <summary>
        /// PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }
    }
}
