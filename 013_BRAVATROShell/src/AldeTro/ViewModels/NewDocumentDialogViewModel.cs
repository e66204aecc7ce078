/*
 * View model for a new-document dialog that browses paper-kind folders through the file manager.
 * The first instance lists the subdirectories of the paper-kinds root once and keeps them in a
 * static cache. Every instance then copies that cache into its own Categories list. Choosing a
 * category builds a fresh listing of that category and makes it the current directory. Each change
 * of current directory is also stored statically, so the next dialog opens where the last one
 * ended, and RefreshCommand reloads the current listing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Telranix.Controls;
using Telranix.Core;
using Microsoft.Practices.Prism.Commands;
using BRAVATRO.Shell.AldeTro.Models;

namespace BRAVATRO.Shell.AldeTro.ViewModels
{
    public class NewDocumentDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only while OnCurrentCategoryChanged replaces CurrentDirectory, so a category change
        /// raised during that replacement does not build a second listing.
        /// </summary>
        private bool _ignorePropertyChange = false;
        Telranix.Core.FileManager _fileManager;

        #region Implementing INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion // Implementing INotifyPropertyChanged

        #region Private static fields that hold last selected directory and cached categories
        /// <summary>
        /// Shared by all instances and null until some instance first sets CurrentDirectory.
        /// </summary>
        private static FileSystemListerDirectory LastCurrentDirectory { get; set; } // This is for preserving last visited directory when creating a new doc
        /// <summary>
        /// Filled at most once per successful query and never cleared here, so later dialogs reuse
        /// the same directory objects instead of querying the file manager again.
        /// </summary>
        private static List<FileSystemListerDirectory> s_categories = new List<FileSystemListerDirectory>();

        #endregion

        #region Private member fields corresponding to public accessor properties
        private FileSystemListerDirectory _currentDirectory;
        private FileSystemListerDirectory _RootDirectory;
        private FileSystemListerDirectory _CurrentCategory;
        private FileSystemListerFile _CurrentFile;
        #endregion

        #region Constructors
        public NewDocumentDialogViewModel(FileManager fileManager)
        {
            _fileManager = fileManager;

            // If the root has no subdirectories the cache stays empty, and the next instance
            // queries again.
            if (s_categories.Count == 0)
            {
                var root = new FileSystemListerDirectory(
                    fileManager, "database://paperkinds", null,
                    SearchFlags.IncludeDirectories | SearchFlags.IncludeEmptyDirectories |
                    SearchFlags.RecursiveSearch | SearchFlags.RelativePath |
                    SearchFlags.SortOrder, null, null);

                foreach (FileSystemListerDirectory dir in root.SubEntries)
                {
                    s_categories.Add(dir);
                }
            }

            // Each instance gets its own list, but it holds the same cached directory objects.
            Categories.AddRange(s_categories);

            // A directory remembered from an earlier dialog becomes both root and current.
            // Otherwise the first category is used, which needs at least one category, since
            // Categories[0] throws ArgumentOutOfRangeException on an empty list.
            if (LastCurrentDirectory != null)
            {
                // The chain sets CurrentDirectory first and then RootDirectory to the same object,
                // so both raise their own notifications and LastCurrentDirectory is rewritten with
                // the value it already held.
                RootDirectory = CurrentDirectory = LastCurrentDirectory;
            }
            else
            {
                // The start listing searches recursively with the paper-kind filter, unlike the
                // category listings built later with no flags.
                RootDirectory = CurrentDirectory = new FileSystemListerDirectory(
                    fileManager, Categories[0].Path,
                    MainPaneViewModel.PaperKindFilter,
                    SearchFlags.RecursiveSearch | SearchFlags.RelativePath, null, null);
            }

            // Initialize commands
            RefreshCommand = new DelegateCommand(OnRefresh);
        }
        #endregion // Constructors

        #region Properties

        #region Categories
        private List<FileSystemListerDirectory> _categories = new List<FileSystemListerDirectory>();
        /// <summary>
        /// Gets the Categories
        /// </summary>
        public List<FileSystemListerDirectory> Categories
        {
            get
            {
                return this._categories;
            }
        }
        #endregion // Categories


        #endregion // Properties

        #region Implementing INotifyPropertyChanged members
        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Commands
        public DelegateCommand RefreshCommand { get; private set; }
        private void OnRefresh()
        {
            // The constructor always sets CurrentDirectory, but a later assignment of null would
            // reach this point.
            if (CurrentDirectory != null)
            {
                CurrentDirectory.Refresh();
            }
        }
        #endregion Commands



        #region CurrentDirectory
        /// <summary>
        /// Gets or sets the CurrentDirectory
        /// </summary>
        public FileSystemListerDirectory CurrentDirectory
        {
            get
            {
                return this._currentDirectory;
            }

            set
            {
                // Reference inequality check, so assigning the same object again raises no
                // notification and does not touch LastCurrentDirectory.
                if (this._currentDirectory != value)
                {
                    FileSystemListerDirectory oldValue = this._currentDirectory;
                    this._currentDirectory = value;
                    this.OnCurrentDirectoryChanged(oldValue, value);
                }
            }
        }

        protected virtual void OnCurrentDirectoryChanged(FileSystemListerDirectory oldValue, FileSystemListerDirectory newValue)
        {
            OnPropertyChanged("CurrentDirectory");
            // Runs on every change, including the constructor and category switches. A null stored
            // here makes the next constructor fall back to the first category.
            LastCurrentDirectory = CurrentDirectory;
        }
        #endregion // CurrentDirectory

        #region RootDirectory
        /// <summary>
        /// Gets or sets the RootDirectory
        /// </summary>
        public FileSystemListerDirectory RootDirectory
        {
            get
            {
                return this._RootDirectory;
            }

            set
            {
                if (this._RootDirectory != value)
                {
                    FileSystemListerDirectory oldValue = this._RootDirectory;
                    this._RootDirectory = value;
                    this.OnRootDirectoryChanged(oldValue, value);
                }
            }
        }

        protected virtual void OnRootDirectoryChanged(FileSystemListerDirectory oldValue, FileSystemListerDirectory newValue)
        {
            // Only notifies; unlike CurrentDirectory, the root is not remembered between dialogs.
            OnPropertyChanged("RootDirectory");
        }
        #endregion // RootDirectory

        #region CurrentCategory
        /// <summary>
        /// Gets or sets the CurrentCategory
        /// </summary>
        public FileSystemListerDirectory CurrentCategory
        {
            get
            {
                return this._CurrentCategory;
            }

            set
            {
                if (this._CurrentCategory != value)
                {
                    FileSystemListerDirectory oldValue = this._CurrentCategory;
                    this._CurrentCategory = value;
                    this.OnCurrentCategoryChanged(oldValue, value);
                }
            }
        }

        protected virtual void OnCurrentCategoryChanged(FileSystemListerDirectory oldValue, FileSystemListerDirectory newValue)
        {
            OnPropertyChanged("CurrentCategory");
            // Example trace: picking a category sets the flag, builds a listing of
            // CurrentCategory.Path, assigns it to CurrentDirectory (which notifies and stores it
            // statically), then clears the flag. RootDirectory is left unchanged. CurrentCategory
            // must be non-null here, because .Path is read from it.
            if (!_ignorePropertyChange)
            {
                _ignorePropertyChange = true;

                // SearchFlags.None drops the RecursiveSearch and RelativePath flags used for the
                // start listing.
                CurrentDirectory = new FileSystemListerDirectory(_fileManager, CurrentCategory.Path, MainPaneViewModel.PaperKindFilter, SearchFlags.None, null, null);

                _ignorePropertyChange = false;
            }
        }
        #endregion // CurrentCategory

        #region CurrentFile
        /// <summary>
        /// Gets or sets the CurrentFile
        /// </summary>
        public FileSystemListerFile CurrentFile
        {
            get
            {
                return this._CurrentFile;
            }

            set
            {
                if (this._CurrentFile != value)
                {
                    FileSystemListerFile oldValue = this._CurrentFile;
                    this._CurrentFile = value;
                    this.OnCurrentFileChanged(oldValue, value);
                }
            }
        }

        protected virtual void OnCurrentFileChanged(FileSystemListerFile oldValue, FileSystemListerFile newValue)
        {
            // Only notifies; no other state depends on the selected file.
            OnPropertyChanged("CurrentFile");
        }
        #endregion // CurrentFile

    }
}
