using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Telranix.Core;
using BRAVATRO.Shell.AldeTro.Models;
using Telranix.Controls;

namespace BRAVATRO.Shell.AldeTro.ViewModels
{
    public class OpenTemplateDialogViewModel : System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// True only while OnCurrentCategoryChanged is assigning CurrentDirectory; while it is set,
        /// a category change skips building a new listing.
        /// </summary>
        private Boolean _ignorePropertyChange;
        private FileManager _fileManager;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Static cache shared by all instances; it is filled once and nothing here ever clears it.
        /// </summary>
        private static List<FileSystemListerDirectory> s_categories = new List<FileSystemListerDirectory>();

        /// <summary>
        /// Static, so the folder one dialog last showed is reopened by the next one.
        /// </summary>
        private static FileSystemListerDirectory LastCurrentDirectory { get; set; }
        public OpenTemplateDialogViewModel(FileManager fileManager)
        {
            List<int> folderIds = new List<int>();
            // A null or empty setting means no filter. Empty entries are dropped, so "3;;7" gives
            // ids 3 and 7, but any other non-numeric entry, such as in "3;x", makes int.Parse
            // throw FormatException.
            if (AppFeatures.Current.AldeTroTemplateCategories != string.Empty && AppFeatures.Current.AldeTroTemplateCategories != null)
            {
                string[] ids = AppFeatures.Current.AldeTroTemplateCategories.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string id in ids)
                {
                    folderIds.Add(int.Parse(id));
                }
            }

            _fileManager = fileManager;
            // The ids parsed above only matter while the cache is empty; later instances reuse the
            // cached categories whatever the setting holds.
            if (s_categories.Count == 0)
            {
                FileSystemListerDirectory directory = new FileSystemListerDirectory(fileManager,
                    "database://templates",
                    null,
                    SearchFlags.Directories | SearchFlags.RecurseSubDirectories | SearchFlags.SubDirectoriesFirst | SearchFlags.ExcludedIgnored);
                foreach (FileSystemListerDirectory category in directory.SubEntries)
                {
                    int id = 0;
                    // The id is the last path segment, e.g. ".../templates/12" gives 12; a
                    // non-numeric segment throws FormatException.
                    id = int.Parse(category.Path.Substring(category.Path.LastIndexOf('/') + 1));
                    // With two or more ids, the matching top-level folders themselves become
                    // categories; with exactly one id, that folder's direct subfolders become the
                    // categories (id 5 with subfolders A and B yields A and B); with no ids, every
                    // top-level folder is used.
                    if (folderIds.Count > 1)
                    {
                        if (folderIds.Contains(id))
                        {
                            s_categories.Add(category);
                        }
                    }
                    else if (folderIds.Count == 1)
                    {
                        if (folderIds.Contains(id))
                        {
                            foreach (var item in category.SubEntries)
                            {
                                // Only directory sub-entries are kept; files directly inside the
                                // selected folder are skipped.
                                if (item is FileSystemListerDirectory)
                                {
                                    s_categories.Add((FileSystemListerDirectory)item);
                                }
                            }
                        }
                    }
                    else
                    {
                        s_categories.Add(category);
                    }
                }
            }
            // Each instance gets its own list, but it holds the same directory objects as the
            // static cache.
            this.Categories.AddRange(s_categories);

            if (LastCurrentDirectory != null)
            {
                // Root and current receive the same remembered object.
                this.RootDirectory = this.CurrentDirectory = LastCurrentDirectory;
            }
            else
            {
                // Throws ArgumentOutOfRangeException if no category passed the filter. The first
                // listing shows files matching MainPaneViewModel.TemplateFilter.
                this.RootDirectory = this.CurrentDirectory = new FileSystemListerDirectory(fileManager, this.Categories[0].Path, MainPaneViewModel.TemplateFilter, SearchFlags.Files | SearchFlags.ExcludedIgnored);
            }
        }

        private List<FileSystemListerDirectory> _categories = new List<FileSystemListerDirectory>();
        public List<FileSystemListerDirectory> Categories
        {
            get
            {
                return _categories;
            }
        }

        private FileSystemListerDirectory _currentDirectory;

        public FileSystemListerDirectory CurrentDirectory
        {
            get
            {
                return _currentDirectory;
            }
            set
            {
                if (_currentDirectory != value)
                {
                    FileSystemListerDirectory oldValue = _currentDirectory;
                    _currentDirectory = value;
                    this.OnCurrentDirectoryChanged(oldValue, value);
                }
            }
        }
        protected virtual void OnCurrentDirectoryChanged(FileSystemListerDirectory oldValue, FileSystemListerDirectory newValue)
        {
            this.OnPropertyChanged("CurrentDirectory");

            // Runs after the notification and also fires from the constructor, so even the default
            // first directory becomes the remembered one.
            LastCurrentDirectory = CurrentDirectory;
        }

        private FileSystemListerDirectory _RootDirectory;
        public FileSystemListerDirectory RootDirectory
        {
            get
            {
                return _RootDirectory;
            }
            set
            {
                if (_RootDirectory != value)
                {
                    FileSystemListerDirectory oldValue = _RootDirectory;
                    _RootDirectory = value;
                    this.OnRootDirectoryChanged(oldValue, value);
                }
            }
        }
        protected virtual void OnRootDirectoryChanged(FileSystemListerDirectory oldValue, FileSystemListerDirectory newValue)
        {
            this.OnPropertyChanged("RootDirectory");
        }

        private FileSystemListerDirectory _CurrentCategory;
        public FileSystemListerDirectory CurrentCategory
        {
            get
            {
                return _CurrentCategory;
            }
            set
            {
                if (_CurrentCategory != value)
                {
                    FileSystemListerDirectory oldValue = _CurrentCategory;
                    _CurrentCategory = value;
                    this.OnCurrentCategoryChanged(oldValue, value);
                }
            }
        }
        protected virtual void OnCurrentCategoryChanged(FileSystemListerDirectory oldValue, FileSystemListerDirectory newValue)
        {
            this.OnPropertyChanged("CurrentCategory");

            if (!_ignorePropertyChange)
            {
                _ignorePropertyChange = true;
                // A new listing is built on every category change, without the search flags the
                // constructor passes, and RootDirectory is left as set by the constructor. A null
                // CurrentCategory throws NullReferenceException here.
                this.CurrentDirectory = new FileSystemListerDirectory(_fileManager, CurrentCategory.Path, MainPaneViewModel.TemplateFilter);
                _ignorePropertyChange = false;
            }
        }

        private FileSystemListerFile _CurrentFile;
        public FileSystemListerFile CurrentFile
        {
            get
            {
                return _CurrentFile;
            }
            set
            {
                if (_CurrentFile != value)
                {
                    FileSystemListerFile oldValue = _CurrentFile;
                    _CurrentFile = value;
                    this.OnCurrentFileChanged(oldValue, value);
                }
            }
        }
        protected virtual void OnCurrentFileChanged(FileSystemListerFile oldValue, FileSystemListerFile newValue)
        {
            // Only notifies; nothing here acts on the selected file.
            this.OnPropertyChanged("CurrentFile");
        }

        private Boolean _IsBusy;
        public Boolean IsBusy
        {
            get
            {
                return _IsBusy;
            }
            set
            {
                if (_IsBusy != value)
                {
                    Boolean oldValue = _IsBusy;
                    _IsBusy = value;
                    this.OnIsBusyChanged(oldValue, value);
                }
            }
        }
        protected virtual void OnIsBusyChanged(Boolean oldValue, Boolean newValue)
        {
            // Only notifies; nothing in this class sets IsBusy.
            this.OnPropertyChanged("IsBusy");
        }
    }
}
