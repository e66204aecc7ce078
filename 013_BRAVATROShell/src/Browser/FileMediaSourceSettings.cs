/*
 * Edits how one file-based media source is scanned (no scan, full scan, specific folders or user
 * documents), with its watched and excluded folders and five scan flags. On Loaded it copies the
 * Source, its FileScanSetting row and the service's special folders into dependency properties and
 * the WatchedFoldersSelector template part, and each later ScanType change reshapes that selector.
 * Apply runs Save, which writes folders, flags and active/full-scan state back and restarts the
 * source, then closes; Cancel and Remove close without calling Save. OnApplyTemplate must run
 * before Loaded, because the load and the ScanType callback both use the selector it finds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Indexing;
using BRAVATRO.Shell.Controls;
using BRAVATRO.Shell.Settings;

namespace BRAVATRO.Shell.Browser
{
    public class FileMediaSourceSettings : BaseMediaSourceSettingPane, IModalDialog
    {
        /// <summary>
        /// Set by the first Loaded; it stops a second load from overwriting edits and tells Save
        /// whether the pane's values were ever filled from the source.
        /// </summary>
        private bool _isLoaded;
        private Border _partMainBorder;
        /// <summary>
        /// Template part named watchedFoldersSelector that holds the watched and excluded folder
        /// lists; it stays null until OnApplyTemplate runs.
        /// </summary>
        private WatchedFoldersSelector _watchedFoldersSelector;
        public static readonly DependencyProperty IsPictureLibraryVisibleProperty = DependencyProperty.Register("IsPictureLibraryVisible", typeof(bool), typeof(FileMediaSourceSettings), new UIPropertyMetadata());
        /// <summary>
        /// The five folder flags (desktop, my pictures, my documents, public pictures, public
        /// documents) default to true, so a source without a stored FileScanSetting row starts with
        /// all of them on.
        /// </summary>
        public static readonly DependencyProperty IsScanDesktopProperty = DependencyProperty.Register("IsScanDesktop", typeof(bool), typeof(FileMediaSourceSettings), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsScanPicturesProperty = DependencyProperty.Register("IsScanPictures", typeof(bool), typeof(FileMediaSourceSettings), new UIPropertyMetadata());
        public static readonly DependencyProperty IsScanMyPicturesProperty = DependencyProperty.Register("IsScanMyPictures", typeof(bool), typeof(FileMediaSourceSettings), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsScanMyDocumentsProperty = DependencyProperty.Register("IsScanMyDocuments", typeof(bool), typeof(FileMediaSourceSettings), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsScanPublicPicturesProperty = DependencyProperty.Register("IsScanPublicPictures", typeof(bool), typeof(FileMediaSourceSettings), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsScanPublicDocumentsProperty = DependencyProperty.Register("IsScanPublicDocuments", typeof(bool), typeof(FileMediaSourceSettings), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsSourceContainsUserDocumentsProperty = DependencyProperty.Register("IsSourceContainsUserDocuments", typeof(bool), typeof(FileMediaSourceSettings), new UIPropertyMetadata(false));
        /// <summary>
        /// Starts at NoScan; HandleScanTypeChanged runs only when a set actually changes the value,
        /// so assigning NoScan to a fresh pane leaves the selector untouched.
        /// </summary>
        public static readonly DependencyProperty ScanTypeProperty = DependencyProperty.Register("ScanType", typeof(Scanning), typeof(FileMediaSourceSettings), new UIPropertyMetadata(Scanning.NoScan, HandleScanTypeChanged));
        public static readonly DependencyProperty SourceIsDeletableProperty = DependencyProperty.Register("SourceIsDeletable", typeof(bool), typeof(FileMediaSourceSettings), new UIPropertyMetadata(false));

        static FileMediaSourceSettings()
        {
            // Makes WPF use the default style keyed by this type, whose template is where
            // OnApplyTemplate looks for the PartMainBorder and watchedFoldersSelector parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FileMediaSourceSettings), new FrameworkPropertyMetadata(typeof(FileMediaSourceSettings)));
        }

        public FileMediaSourceSettings()
        {
            // Seeded from the shell-wide picture-library setting; Save does not write it back.
            IsScanPictures = ShellSettingsService.Current.Settings.ScanPictureLibrary;

            ApplyCommand = new RelayCommand(HandleApplyCommand);
            CancelCommand = new RelayCommand(HandleCancelCommand);
            RemoveSourceCommand = new RelayCommand(HandleRemoveSourceCommand);

            Loaded += HandleLoaded;
        }

        /// <summary>
        /// Save finishes, including restarting the source, before Close is called.
        /// </summary>
        private void HandleApplyCommand(object obj)
        {
            Save();
            Close();
        }

        private void HandleCancelCommand(object obj)
        {
            // Nothing is saved; the service is only asked to refresh the source's visibility, and
            // that step is skipped when no service was assigned.
            if (MediaSourcesService != null)
            {
                MediaSourcesService.RefreshSourceVisibility(Source);
            }
            Close();
        }

        /// <summary>
        /// Fills the pane from Source only once; WPF can raise Loaded again, for example when the
        /// control is re-added to the tree, and those calls return early so user edits survive.
        /// </summary>
        public void HandleLoaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                return;
            }
            _isLoaded = true;

            var source = Source;
            if (source != null)
            {
                // Only removable drives are deletable from this pane; DriveType is stored as an
                // int and compared with System.IO.DriveType.Removable.
                SourceIsDeletable = (source.DriveType == (int)DriveType.Removable);
                // Folders are assigned before ScanType is set, so moving to FullScan in the branch
                // below goes through HandleScanTypeChanged and clears the watched list that was
                // just assigned.
                _watchedFoldersSelector.WatchedFolders = source.ObservablePriorityFolders.ToObservableCollection();
                _watchedFoldersSelector.ExcludedFolders = source.ExcludedFolders.ToObservableCollection();
                
                // Maps stored state to a mode: inactive gives NoScan, active with full scan gives
                // FullScan, any other active source gives SpecificFolders; UserDocuments is not
                // chosen here.
                if (!source.IsActive)
                {
                    ScanType = Scanning.NoScan;
                }
                else if (source.IsFullScan)
                {
                    ScanType = Scanning.FullScan;
                }
                else
                {
                    ScanType = Scanning.SpecificFolders;
                }

                // Only the first row matching this source is used; without one, the five flags
                // keep their defaults.
                var fileScanSetting = Database.FileScanSettings.Where(fss => fss.SourceId == source.Id).FirstOrDefault();
                if (fileScanSetting != null)
                {
                    IsScanDesktop = fileScanSetting.ScanDesktop;
                    IsScanMyPictures = fileScanSetting.ScanMyPictures;
                    IsScanMyDocuments = fileScanSetting.ScanMyDocuments;
                    IsScanPublicPictures = fileScanSetting.ScanPublicPictures;
                    IsScanPublicDocuments = fileScanSetting.ScanPublicDocuments;
                }

                // True when the source's Name equals the drive root of any special folder, e.g. a
                // special folder under C:\ has root C:\ and matches a source named C:\.
                IsSourceContainsUserDocuments = MediaSourcesService.SpecialFolders.Any(folder => source.Name == Path.GetPathRoot(folder));
                // Shown only for the source named C:\ (compared after ToUpper, so c:\ also
                // matches) and only when the service reports picture-library folders on it.
                IsPictureLibraryVisible = MediaSourcesService.GetPictureLibraryFolders(source).Any() && source.Name.ToUpper() == @"C:\";
            }

            // Recomputed here because the ScanType callback may not have run, as when the mode
            // stayed at its NoScan default.
            RefreshAddPriorityFolderCommandIsExecutable();
            RefreshAddExcludedFolderCommandIsExecutable();

            // Direct mode switches to SpecificFolders and opens the add-folder action; the work is
            // queued on the dispatcher at Loaded priority so it runs after this handler returns.
            if (!IsDirectShowFolderDialog)
            {
                return;
            }

            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
                {
                    // Setting the mode first makes AddPriorityFolderCommand executable, through
                    // the ScanType callback, before it is invoked.
                    ScanType = Scanning.SpecificFolders;
                    _watchedFoldersSelector.AddPriorityFolderCommand.Execute(null);
                }));
        }

        /// <summary>
        /// Removes the source through the service and closes; no settings are saved. StartOrStop
        /// also runs this command to drop a source that should not run.
        /// </summary>
        private void HandleRemoveSourceCommand(object obj)
        {
            var source = Source;
            MediaSourcesService.RemoveSource(source);
            Close();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Direct cast: a part of another type throws, while a missing part leaves the field
            // null.
            _watchedFoldersSelector = (WatchedFoldersSelector) GetTemplateChild("watchedFoldersSelector");
            _partMainBorder = GetTemplateChild("PartMainBorder") as Border; 
            // Embedded panes get a border thickness of 1; otherwise the template's own thickness
            // is kept.
            if (_partMainBorder != null && IsEmbedded)
            {
                _partMainBorder.BorderThickness = new Thickness(1); 
            }
        }

        /// <summary>
        /// Activates a source without the UI: stores source and service, ensures a FileScanSetting
        /// row when the source's drive holds special folders, marks the source active in
        /// specific-folder mode, then stops it if running and starts it. Returns false only when
        /// source or service is null.
        /// </summary>
        public bool CreateDefaultSettings(Source source, MediaSourcesService ms, string directory)
        {
            if (source == null || ms == null)
            {
                return false;
            }

            Source = source;
            MediaSourcesService = ms;

            IsSourceContainsUserDocuments = MediaSourcesService.SpecialFolders.Any(folder => Source.Name == Path.GetPathRoot(folder));
            var fileScanSetting = Database.FileScanSettings.Where(fss => fss.SourceId == Source.Id).FirstOrDefault();
            // A missing row on a drive with special folders deletes every existing FileScanSetting
            // row before adding one for this source, so after saving this source's row is the only
            // one.
            if (fileScanSetting == null && IsSourceContainsUserDocuments)
            {
                foreach (var setting in Database.FileScanSettings)
                {
                    Database.DeleteObject(setting);
                }

                fileScanSetting = new FileScanSetting()
                {
                    Id = Guid.NewGuid(),
                    SourceId = Source.Id
                };
                Database.FileScanSettings.AddObject(fileScanSetting);
            }
            if (fileScanSetting != null && IsSourceContainsUserDocuments)
            {
                // Only ScanMyPictures is stored here, taken from the property's current value,
                // which is true by default.
                fileScanSetting.ScanMyPictures = IsScanMyPictures;
                Database.SaveChanges();
            }

            Source.IsNew = false;
            Source.IsActive = true;
            // IsActive true with IsFullScan false is the state HandleLoaded reads back as
            // SpecificFolders.
            Source.IsFullScan = false;

            MediaSourcesService.Save();

            var mediaSource = Source.MediaSource;

            // A running source is stopped first, then started again with the saved state below.
            if (mediaSource != null && mediaSource.IsStarted)
            {
                MediaSourcesService.StopSource(mediaSource);
            }

            Source.IsDisplayMediaActive = true;
            MediaSourcesService.Save();
            MediaSourcesService.StartSource(Source);

            return true;
        }

        /// <summary>
        /// Priority folders can be added only in SpecificFolders; excluded folders can be added in
        /// any mode except NoScan.
        /// </summary>
        private void RefreshAddPriorityFolderCommandIsExecutable()
        {
            _watchedFoldersSelector.AddPriorityFolderCommand.IsExecutable =
                ScanType == Scanning.SpecificFolders;
        }

        private void RefreshAddExcludedFolderCommandIsExecutable()
        {
            _watchedFoldersSelector.AddExcludedFolderCommand.IsExecutable =
                ScanType != Scanning.NoScan;
        }

        /// <summary>
        /// Without a prior Loaded the pane's values never came from the source, so nothing is
        /// written and the source is only started or stopped from its stored state.
        /// </summary>
        public void Save()
        {
            if (!_isLoaded)
            {
                StartOrStop(false);

                return;
            }

            // NoScan empties both folder lists and all five flags; FullScan below empties the
            // watched list and the flags but keeps excluded folders.
            switch (ScanType)
            {
                case Scanning.NoScan:
                    _watchedFoldersSelector.WatchedFolders.Clear();
                    _watchedFoldersSelector.ExcludedFolders.Clear();
                    IsScanMyPictures =
                    IsScanPublicPictures =
                    IsScanMyDocuments =
                    IsScanPublicDocuments =
                    IsScanDesktop = false;
                    break;
            }
            if (ScanType == Scanning.FullScan)
            {
                _watchedFoldersSelector.WatchedFolders.Clear();
                IsScanMyPictures =
                IsScanPublicPictures =
                IsScanMyDocuments =
                IsScanPublicDocuments =
                IsScanDesktop = false;
            }

            var fileScanSetting = Database.FileScanSettings.Where(fss => fss.SourceId == Source.Id).FirstOrDefault();
            // Same row handling as CreateDefaultSettings, but all five flags are stored, and only
            // for a source on a drive with special folders.
            if (fileScanSetting == null && IsSourceContainsUserDocuments)
            {
                foreach (var setting in Database.FileScanSettings)
                {
                    Database.DeleteObject(setting);
                }

                fileScanSetting = new FileScanSetting()
                {
                    Id = Guid.NewGuid(),
                    SourceId = Source.Id
                };
                Database.FileScanSettings.AddObject(fileScanSetting);
            }
            if (fileScanSetting != null && IsSourceContainsUserDocuments)
            {
                fileScanSetting.ScanMyPictures = IsScanMyPictures;
                fileScanSetting.ScanMyDocuments = IsScanMyDocuments;
                fileScanSetting.ScanPublicPictures = IsScanPublicPictures;
                fileScanSetting.ScanPublicDocuments = IsScanPublicDocuments;
                fileScanSetting.ScanDesktop = IsScanDesktop;
                Database.SaveChanges();
            }

            // The selector's lists are written even when empty, which is how NoScan and FullScan
            // clear stored folders.
            MediaSourcesService.SetPriorityFolders(Source, _watchedFoldersSelector.WatchedFolders);
            MediaSourcesService.SetExcludedFolders(Source, _watchedFoldersSelector.ExcludedFolders);

            Source.IsNew = false;
            // Example: SpecificFolders or UserDocuments gives IsActive true and IsFullScan false;
            // FullScan gives both true; NoScan gives IsActive false.
            Source.IsActive = ScanType != Scanning.NoScan;
            Source.IsFullScan = ScanType == Scanning.FullScan;

            MediaSourcesService.Save();

            // Passing true makes StartOrStop stop a running source before starting it with the
            // saved settings.
            StartOrStop(true);
        }

        /// <summary>
        /// An inactive source that the service says should not run is stopped and removed via
        /// RemoveSourceCommand, which also closes the pane; with no MediaSource nothing happens.
        /// Otherwise the source is marked display-active, saved and started, being stopped first
        /// only when forceRefresh is set and it is running.
        /// </summary>
        private void StartOrStop(bool forceRefresh)
        {
            var mediaSource = Source.MediaSource;

            if (!Source.IsActive && !MediaSourcesService.ShouldStartFileMediaSource(Source))
            {
                if (mediaSource != null)
                {
                    MediaSourcesService.StopSource(mediaSource);
                    RemoveSourceCommand.Execute(null);
                }
                return;
            }

            if (mediaSource != null && mediaSource.IsStarted)
            {
                if (forceRefresh)
                {
                    MediaSourcesService.StopSource(mediaSource);
                }
            }

            Source.IsDisplayMediaActive = true;
            MediaSourcesService.Save();
            MediaSourcesService.StartSource(Source);
        }

		/// <summary>
		/// When true, Loaded switches to SpecificFolders and immediately opens the add-folder
		/// action.
		/// </summary>
		public bool IsDirectShowFolderDialog { get; set; }

        public bool IsPictureLibraryVisible
        {
            get { return (bool)GetValue(IsPictureLibraryVisibleProperty); }

            private set { SetValue(IsPictureLibraryVisibleProperty, value); }
        }

        public bool IsScanDesktop
        {
            get
            {
                return (bool)GetValue(IsScanDesktopProperty);
            }
            set
            {
                SetValue(IsScanDesktopProperty, value);
            }
        }

        public bool IsScanPictures
        {
            get
            {
                return (bool)GetValue(IsScanPicturesProperty);
            }
            set
            {
                SetValue(IsScanPicturesProperty, value);
            }
        }

        public bool IsScanMyPictures
        {
            get
            {
                return (bool)GetValue(IsScanMyPicturesProperty);
            }
            set
            {
                SetValue(IsScanMyPicturesProperty, value);
            }
        }

        public bool IsScanMyDocuments
        {
            get
            {
                return (bool)GetValue(IsScanMyDocumentsProperty);
            }
            set
            {
                SetValue(IsScanMyDocumentsProperty, value);
            }
        }

        public bool IsScanPublicPictures
        {
            get
            {
                return (bool)GetValue(IsScanPublicPicturesProperty);
            }
            set
            {
                SetValue(IsScanPublicPicturesProperty, value);
            }
        }

        public bool IsScanPublicDocuments
        {
            get
            {
                return (bool)GetValue(IsScanPublicDocumentsProperty);
            }
            set
            {
                SetValue(IsScanPublicDocumentsProperty, value);
            }
        }

        public bool IsSourceContainsUserDocuments
        {
            get
            {
                return (bool)GetValue(IsSourceContainsUserDocumentsProperty);
            }
            set
            {
                SetValue(IsSourceContainsUserDocumentsProperty, value);
            }
        }

        public RelayCommand RemoveSourceCommand { get; private set; }

        public Scanning ScanType
        {
            get { return (Scanning)GetValue(ScanTypeProperty); }
            set { SetValue(ScanTypeProperty, value); }
        }

        /// <summary>
        /// Folders copied into the watched list when ScanType becomes UserDocuments.
        /// </summary>
        private readonly List<PriorityFolder> _userDocs = new List<PriorityFolder>();

        /// <summary>
        /// Change callback for ScanType, ignored before the control is initialized. It resets the
        /// selector to visible with both lists shown, applies the new mode, and then recomputes
        /// which add commands are executable.
        /// </summary>
        private static void HandleScanTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fileMediaSourceSettings = (FileMediaSourceSettings)d;

            var scanType = (Scanning)e.NewValue;
            var previousType = (Scanning)e.OldValue;

            if (!fileMediaSourceSettings.IsInitialized)
            {
                return;
            }

            fileMediaSourceSettings._watchedFoldersSelector.Visibility = Visibility.Visible;
            fileMediaSourceSettings._watchedFoldersSelector.ShowExcludedFoldersList = true;
            fileMediaSourceSettings._watchedFoldersSelector.ShowWatchedFoldersList = true;

            switch (scanType)
            {
                case Scanning.NoScan:
                    // NoScan hides the selector and drops both lists.
                    fileMediaSourceSettings._watchedFoldersSelector.Visibility = Visibility.Hidden;
                    fileMediaSourceSettings._watchedFoldersSelector.ExcludedFolders.Clear();
                    fileMediaSourceSettings._watchedFoldersSelector.WatchedFolders.Clear();
                    break;

                case Scanning.UserDocuments:
                    // UserDocuments hides the selector and replaces both lists with the folders in
                    // _userDocs, moved to the front.
                    fileMediaSourceSettings._watchedFoldersSelector.Visibility = Visibility.Hidden;
                    fileMediaSourceSettings._watchedFoldersSelector.ExcludedFolders.Clear();
                    fileMediaSourceSettings._watchedFoldersSelector.WatchedFolders.Clear();
                    foreach (var folder in fileMediaSourceSettings._userDocs)
                    {
                        fileMediaSourceSettings._watchedFoldersSelector.WatchedFolders.Add(folder);
                    }
                    fileMediaSourceSettings._watchedFoldersSelector.MoveWatchedFoldersPositionToFirst();
                    break;

                case Scanning.FullScan:
                    // FullScan keeps the excluded list but hides and empties the watched list.
                    fileMediaSourceSettings._watchedFoldersSelector.ShowWatchedFoldersList = false;
                    fileMediaSourceSettings._watchedFoldersSelector.WatchedFolders.Clear();
                    break;

                case Scanning.SpecificFolders:
                    // Leaving UserDocuments clears the folders it filled in; coming from NoScan or
                    // FullScan keeps what the lists already hold.
                    if (previousType == Scanning.UserDocuments)
                    {
                        fileMediaSourceSettings._watchedFoldersSelector.ExcludedFolders.Clear();
                        fileMediaSourceSettings._watchedFoldersSelector.WatchedFolders.Clear();
                    }
                    break;
            }

            fileMediaSourceSettings.RefreshAddPriorityFolderCommandIsExecutable();
            fileMediaSourceSettings.RefreshAddExcludedFolderCommandIsExecutable();
        }

        public bool SourceIsDeletable
        {
            get { return (bool)GetValue(SourceIsDeletableProperty); }
            set { SetValue(SourceIsDeletableProperty, value); }
        }
    }
}
