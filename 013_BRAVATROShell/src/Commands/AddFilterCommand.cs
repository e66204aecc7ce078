namespace BRAVATRO.Shell.Commands
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;

    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Browser.Commands;
    using Telranix.MediaExpert.Browser.Organizing;

    using BRAVATRO.Shell.Browser;
    using BRAVATRO.Shell.Properties;
    using System.ComponentModel;

    using System.Windows.Controls;
    using System.Linq;

    using Telranix.MediaExpert.Browser.Helpers;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.FileTypes;

    using BrowserControls = Telranix.MediaExpert.Browser.Controls;
    using Caching = Telranix.MediaExpert.Browser.Caching;
    using Editor = Telranix.MediaExpert.Editor;

    /// <summary>
    /// Detects camera-raw files whose decoder is not installed and offers to download it.
    /// </summary>
    public class RawCodecChecker
    {
        /// <summary>
        /// Returns true only for a raw file type whose decoder is missing, which callers treat as
        /// "cannot open now". Null, an empty name or a non-raw type returns false.
        /// </summary>
        public static bool CheckRawCodec(
            ElementInstance elementInstance,
            System.Collections.Generic.HashSet<FileType> promptedFileTypes = null,
            bool promptDownloadCodec = true)
        {
            if (elementInstance == null)
                return false;

            string filename = elementInstance.ToString();
            if (string.IsNullOrEmpty(filename))
                return false;
            
            RawFileType rawFileType = FileTypesService.Current.GetFileTypeFromFilename(filename) as RawFileType;
            if (rawFileType == null || rawFileType.VerifyIsInstalled())
                return false;

            if (promptDownloadCodec)
            {
                // HashSet.Add returns false for a type already in the set, so each raw type is
                // prompted at most once per batch. A null set prompts every time.
                if (promptedFileTypes == null || promptedFileTypes.Add(rawFileType))
                {
                    DownloadRawPhotoDecoderOptions downloadRawPhotoDecoder = new DownloadRawPhotoDecoderOptions
                    {
                        MediaView = MediaView.Current ,
                        RawFileType = rawFileType
                    };

                    ModalDialog.ShowModal(downloadRawPhotoDecoder, true, true);
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike the overload above, this one does not check whether the decoder is installed: any
        /// raw file shows the download dialog and returns true.
        /// </summary>
        public static bool CheckRawCodec(string filename)
        {
            if (string.IsNullOrEmpty(filename))
                return false;
     
            RawFileType rawFileType = FileTypesService.Current.GetFileTypeFromFilename(filename) as RawFileType;
            if (rawFileType == null)
                return false;
            
            DownloadRawPhotoDecoderOptions downloadRawPhotoDecoder = new DownloadRawPhotoDecoderOptions
            {
                MediaView = MediaView.Current,
                RawFileType = rawFileType
            };

            ModalDialog.ShowModal(downloadRawPhotoDecoder, true, true);

            return true;
        }
    }

    /// <summary>
    ///     Represents a command used to apply a date to an element instance.
    /// </summary>
    public class ApplyDateCommand : MediasCommand
    {
        /// <summary>
        ///     Determines if the command can be executed from a given parameter.
        /// </summary>
        /// <param name="parameter">
        ///     The command parameter.
        /// </param>
        /// <returns>
        ///     True if the command can be executed; otherwise, False.
        /// </returns>
        protected override bool CanExecuteOverride(object parameter)
        {
            // Dates can only be applied while groups are mapped by date taken.
            return base.CanExecuteOverride(parameter) && Telranix.MediaExpert.Browser.Controls.DateNavigator.IsGroupMappedByDateTaken;
        }

        /// <summary>
        ///     Executes a command with specified parameters.
        /// </summary>
        /// <param name="parameter">
        ///     Data used by the command processing.
        /// </param>
        protected override void OnExecute(object parameter)
        {
            // A non-null parameter that is not a DateTime throws an InvalidCastException here; a
            // null parameter simply returns.
            DateTime? date = (DateTime?)parameter;
            if (!date.HasValue)
                return;

            var elementInstances = MediaView.SelectedItems;
            Helper.ApplyDateTaken(elementInstances, date);
        }
    }

    /// <summary>
    ///     Represents a command used to create a new album in a directory source.
    /// </summary>
    public class CreateAlbumCommand : MediasCommand
    {
        /// <summary>
        ///     Determines if the command can be executed from a given parameter.
        /// </summary>
        /// <param name="parameter">
        ///     The command parameter.
        /// </param>
        /// <returns>
        ///     True if the command can be executed; otherwise, False.
        /// </returns>
        protected override bool CanExecuteOverride(object parameter)
        {
            return true;
        }

        /// <summary>
        ///     Executes a command with specified parameters.
        /// </summary>
        /// <param name="parameter">
        ///     Data used by the command processing.
        /// </param>
        protected override void OnExecute(object parameter)
        {
            MediaSourcePane sourcePane = parameter as MediaSourcePane;
            if (sourcePane == null || sourcePane.NewAlbumPath.IsNullOrEmpty())
                return;

            string newFolderName = sourcePane.NewAlbumPath;
            // A new token is never cancelled, so the folder creation always runs to completion.
            sourcePane.Source.MediaSource.CreateFolder(newFolderName, new Caching.CancellationToken());
            // Clearing the path resets the name box, so a repeated execute with the same value
            // creates nothing.
            sourcePane.NewAlbumPath = null;

            // Determine the corresponding source navigator item
            BrowserControls.SourceNavigatorRootItem targetItem = sourcePane.DataContext as BrowserControls.SourceNavigatorRootItem;
            BrowserControls.SourceNavigator targetNavigator = (targetItem == null ? null : targetItem.SourceNavigator);
            if (targetNavigator == null)
                return;

            // Unselect all sources
            System.Collections.Generic.List<BrowserControls.SourceNavigatorFolderItem> folderItems = new System.Collections.Generic.List<BrowserControls.SourceNavigatorFolderItem>();
            // Collects the top-level folders of every root, so that all sources are deselected,
            // not only the target one.
            foreach (BrowserControls.SourceNavigatorRootItem rootItem in targetNavigator.Items)
                folderItems.AddRange(rootItem.Items.OfType<BrowserControls.SourceNavigatorFolderItem>());
            // Works as a stack, so the walk is depth first without recursion. Each item is visited
            // once because the tree has no cycles.
            while (folderItems.Count != 0)
            {
                // Dispatch depth and explore it first
                BrowserControls.SourceNavigatorFolderItem folderItem = folderItems[folderItems.Count - 1];
                folderItems.RemoveAt(folderItems.Count - 1);

                // Select the new folders instead
                folderItem.IsSelected = string.Equals(folderItem.FolderName, newFolderName, StringComparison.OrdinalIgnoreCase);
                if (folderItem.IsSelected)
                    targetNavigator.CurrentMediaGroup = folderItem.CurrentMediaGroup;

                // Explore the item subitems before unselecting it
                folderItems.AddRange(folderItem.Items.OfType<BrowserControls.SourceNavigatorFolderItem>());
            }
        }
    }

    /// <summary>
    ///     Represents a command used to create a new filter in the <see cref="FilterToolBox"/> control.
    /// </summary>
    public class CreateFilterCommand : BaseCommand
    {
        /// <summary>
        ///     Executes a command with specified parameters.
        /// </summary>
        /// <param name="parameter">
        ///     Data used by the command processing.
        /// </param>
        protected override void OnExecute(object parameter)
        {
            TextBox filterNameTextBox = parameter as TextBox;
            if (filterNameTextBox == null)
                return;

            string filterName = filterNameTextBox.Text;
            if (string.IsNullOrEmpty(filterName))
                return;

            // FindResource throws when the key is missing, so the null check below only covers a
            // resource defined as null.
            FilterSource filterSource = (FilterSource)Application.Current.FindResource("Filters");
            if (filterSource == null)
                return;

            // Names are unique ignoring case, so "Trip" is refused when "trip" exists.
            if (filterSource.Any(f => string.Equals(filterName, f.Name, StringComparison.OrdinalIgnoreCase)))
            {
                string message = string.Format(Resources.FilterNameAlreadyExists, filterName);
                MessageDialog.Show(message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                return;
            }

            filterNameTextBox.Text = string.Empty;
            Filter filter = new Filter { Name = filterName };
            SearchOptions searchOptions = new SearchOptions { Filter = filter };
            // The filter joins the list only when Apply was used; a cancelled dialog discards it.
            searchOptions.Closed += (o, e) =>
            {
                if (searchOptions.HasApplied)
                    filterSource.Add(filter);
            };
            ModalDialog.ShowModal(searchOptions, true, true);
        }
    }

    /// <summary>
    ///     Represents a command used to delete an album from a directory source.
    /// </summary>
    public class DeleteAlbumCommand : MediasCommand
    {
        /// <summary>
        ///     Executes a command with specified parameters.
        /// </summary>
        /// <param name="parameter">
        ///     Data used by the command processing.
        /// </param>
        protected override void OnExecute(object parameter)
        {
            BrowserControls.SourceNavigatorFolderItem folderItem = parameter as BrowserControls.SourceNavigatorFolderItem;
            if (folderItem != null)
                folderItem.Source.MediaSource.DeleteFolder(folderItem.FolderName, new Caching.CancellationToken());
        }
    }

    public class EditFilterCommand : DependencyObject, ICommand
    {
        /// <summary>
        ///     Determines if the command can be executed from a given parameter.
        /// </summary>
        /// <param name="parameter">
        ///     The command parameter.
        /// </param>
        /// <returns>
        ///     True if the command can be executed; otherwise, False.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// CanExecute is always true, so no subscriber is kept.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        ///     Executes a command with specified parameters.
        /// </summary>
        /// <param name="parameter">
        ///     Data used by the command processing.
        /// </param>
        public void Execute(object parameter)
        {
            // A parameter that is not a Filter throws here. The dialog edits the live filter, so
            // changes take effect on Apply without any add.
            Filter filter = (Filter)parameter;
            ModalDialog.ShowModal(new SearchOptions { Filter = filter }, true, true);
        }
    }


    public class EditElementInstanceCommand : MediasCommand
    {
        protected override bool CanExecuteOverride(object parameter)
        {
            var elementInstances = MediaView.SelectedItems;
            // An empty selection gives false, as does one in which no item's media source is
            // present.
            bool isPresent = elementInstances.Any(e => e.MediaSource.IsPresent);

            if (base.CanExecuteOverride(parameter))
                return isPresent;
            else
                return false;
        }

        protected override void OnExecute(object parameter)
        {
            ICommand editCommand = Application.Current.FindResource("EditProjectItemCommand") as ICommand;
            if (editCommand == null)
                return;

            MediaItem mediaItem = parameter as MediaItem;
            // A MediaItem is unwrapped to its element instance, because the edit command matches
            // project items by element instance.
            editCommand.Execute(mediaItem == null ? parameter : mediaItem.ElementInstance);
        }
    }

    /// <summary>
    ///  Represents a command used to edit a project item.
    /// </summary>
    public class EditProjectItemCommand : MediasCommand
    {
        private ChangeActiveModuleCommand _changeActiveModuleCommand;
        private DownloadUploadNoticePane _noticePane;
        /// <summary>
        /// Guards against re-entry while an item is being opened. Every exit path must clear it, or
        /// the command stops responding.
        /// </summary>
        private bool _isLock;
        private ProjectItem _item;
        private Caching.JobService _jobService;

        #region Internal methods

        protected override bool CanExecuteOverride(object parameter)
        {
            return true;
        }

        /// <summary>
        ///     Ensure the notice pane is closed.
        /// </summary>
        private void CloseDownloadNoticePane()
        {
            if (_noticePane != null)
                _noticePane.Close();
        }

        /// <summary>
        ///     Handles the download notice pane cancel event.
        /// </summary>
        /// <param name="sender">
        ///     The event sender.  
        /// </param>
        /// <param name="e">
        ///     Information about the event.
        /// </param>
        private void HandleDownloadNoticeCancelled(object sender, EventArgs e)
        {
            if (_item != null)
                _item.CancelDownload();
        }

        /// <summary>
        ///     Handles the download notice pane close event.
        /// </summary>
        /// <param name="sender">
        ///     The event sender.  
        /// </param>
        /// <param name="e">
        ///     Information about the event.
        /// </param>
        private void HandleDownloadNoticeClosed(object sender, EventArgs e)
        {
            _noticePane = null;
        }

        /// <summary>
        ///     Handles the transfer job cancelled event.
        /// </summary>
        /// <param name="sender">
        ///     The event sender.  
        /// </param>
        /// <param name="e">
        ///     Information about the event.
        /// </param>
        private void HandleJobCancelled(object sender, Caching.JobCancelledEventArgs e)
        {
            // Unhooking both handlers keeps a later job from reusing state left by this request.
            _jobService.JobCancelled -= HandleJobCancelled;
            _jobService.JobCompleted -= HandleJobCompleted;
            Editor.EditorContext.Current.Editor.Artboard.FastImage = null;
            _isLock = false;
            this.CloseDownloadNoticePane();
        }

        /// <summary>
        ///     Handles the transfer job completed event.
        /// </summary>
        /// <param name="sender">
        ///     The event sender.  
        /// </param>
        /// <param name="e">
        ///     Information about the event.
        /// </param>
        private void HandleJobCompleted(object sender, Caching.JobCompletedEventArgs e)
        {
            if (_item == null)
                return;

            // Check if this is the job for the right project item, by matching the element instance identifier
            ElementInstance elementInstance = e.Job.ElementInstance;
            // Other jobs raise the same event, so only the completion for the pending item
            // proceeds.
            if (_item.Uri != elementInstance.Id.ToString())
                return;

            _jobService.JobCompleted -= HandleJobCompleted;
            _jobService.JobCancelled -= HandleJobCancelled;
            // Preparation waits for any expand animations to finish, then goes back to the UI
            // thread.
            PrepareForEditionAsync();
        }

        /// <summary>
        ///     Prepares a project item for edition.
        /// </summary>
        private void PrepareForEdition()
        {
            // Unlock the edition of any previously item
            // Ensure there's no reference to an invalid file after passing the project item to the edition
            foreach (ProjectItem item in ProjectItemCollection.Current)
            {
                if ((item != _item) && item.IsInEdition)
                {
                    // Each other item in edition leaves that state unless its file needs a missing
                    // raw decoder.
                    if (!RawCodecChecker.CheckRawCodec(item.ElementInstance, null, true))
                        item.IsInEdition = false;
                }
            }

            // A cached copy takes precedence; with no Uri, the item's own Filename is used below.
            string filename = (string.IsNullOrEmpty(_item.Uri) ? null : _jobService.CacheService.GetFilePath(_item.Uri));

            // If the associated editor is not included, use the default, shell-provided, program associated to the file format.
            if (!AppFeatures.Current.IsEditorVisible)
            {
                CloseDownloadNoticePane();
                if (string.IsNullOrEmpty(filename))
                {
                    Editor.EditorContext.Current.Editor.Artboard.FastImage = null;
                    _isLock = false;
                    return;
                }

                try
                {
                    // Process.Start on a data file opens it with the shell association. A missing
                    // association raises a Win32Exception, which is shown as a warning.
                    System.Diagnostics.Process.Start(filename);
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    MessageDialog.Show(ex.Message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                }
                finally
                {
                    Editor.EditorContext.Current.Editor.Artboard.FastImage = null;
                    _isLock = false;
                }

                return;
            }

            Editor.Document document = null;

            try
            {
                // Open operation
                if (string.IsNullOrEmpty(_item.TemporaryNgmFilename))
                {
                    if (string.IsNullOrEmpty(filename))
                        filename = _item.Filename;

                    // Strips ".tmp" so that a cached download still maps to its real format, for
                    // example "a.cr2.tmp" gives ".cr2".
                    string extension = Path.GetExtension(filename.Replace(".tmp", ""));
                    _item.FileType = Editor.FileTypes.FileTypesService.Current.GetFileType(extension);

                    using (FileStream inFileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // A zero-length file is reported as empty instead of being given to the
                        // decoder.
                        if (inFileStream.Length == 0)
                        {
                            CloseDownloadNoticePane();
                            MessageDialog.Show(Resources.CannotOpenAndEmptyImage, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                            return;
                        }

                        Editor.FileTypes.FileTypeArgs result = _item.FileType.Load(inFileStream);
                        document = result.Document;
                        _item.IsResized = result.IsDocumentResized;
                    }
                }
                // Resume operation
                else
                {
                    document = _item.LoadTemporaryNgmFile();
                }

                // Finalize and clean up
                _item.IsPinned = true; //we don't unpin when finishing currently open edit
                _item.IsInEdition = true;
                _item.Document = document;
                Editor.EditorContext.Current.Document = document;

                // Cleared only on success, so a failed load keeps the item for a retry.
                _item = null;
            }
            catch (NotSupportedException)
            {
                MessageDialog.Show(Resources.FileCannotBeOpened, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
            catch (IOException)
            {
                MessageDialog.Show(Resources.FileCannotBeOpened, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
            catch (FileFormatException)
            {
                MessageDialog.Show(Resources.FileCannotBeOpened, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
            finally
            {
                _isLock = false;

                // The FastImage reset is queued at Normal priority and the notice is closed later
                // at Loaded priority, so the loaded document can render before the placeholder
                // disappears.
                Action reset = () =>
                {
                    Editor.EditorContext.Current.Editor.Artboard.FastImage = null;
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(CloseDownloadNoticePane));
                };
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, reset);                
            }
        }

        /// <summary>
        ///     Prepares a project item for edition.
        /// </summary>
        private void PrepareForEditionAsync()
        {
            // The wait blocks, so it runs on the thread pool; the preparation itself must run on
            // the dispatcher thread.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                Controls.AnimatedExpandContent.WaitForAnimationsToComplete();
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(this.PrepareForEdition)); 
            });
        }
 
        /// <summary>
        ///     Executes a command with specified parameters.
        /// </summary>
        /// <param name="parameter">
        ///     Data used by the command processing.
        /// </param>
        protected override void OnExecute(object parameter)
        {
            if (_isLock)
            {
                return;
            }

            _isLock = true;

            // Terminate the previous toolbox otherwise the change of active module could be cancelled
            if (!Controls.ToolboxControl.CancelCurrentToolbox(true) || !Controls.DecoratorPane.CancelCurrentPane(true))
            {
                _isLock = false;
                return;
            }

            // Cache some information on the services we use
            if (_changeActiveModuleCommand == null)
                _changeActiveModuleCommand = Application.Current.FindResource("ChangeActiveModuleCommand") as ChangeActiveModuleCommand;
            if (_jobService == null)
                _jobService = Caching.JobService.Current;
            
            // Select the item matching the current element instance
            ProjectItemCollection items = ProjectItemCollection.Current;
            ElementInstance currentElementInstance;
            if (parameter == null)
            {
                // With no parameter, the first selected element is edited.
                currentElementInstance = MediaView.Current.SelectedItems.FirstOrDefault();
                if (currentElementInstance != null)
                    _item = items.GetProjectItemByElementInstance(currentElementInstance);
            }
            else
            {
                currentElementInstance = parameter as ElementInstance;
                if (currentElementInstance != null)
                    _item = items.GetProjectItemByElementInstance(currentElementInstance);
                else
                    _item = (parameter as ProjectItem) ?? items.FirstOrDefault();
            }


            // If the project item doesn't exist (may be created from the parameter), the file is probably already stored locally or unavailable and we should continue the operations
            if (_item != null && _item.ElementInstance != null)
            {
                // Media source unavailable or raw codec not installed
                if (!_item.ElementInstance.MediaSource.IsPresent || RawCodecChecker.CheckRawCodec(_item.ElementInstance))
                {
                    _isLock = false;
                    return;
                }
            }

            // Cause a module change only if the editor is visible and if the application is currently displaying another module
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            if (_changeActiveModuleCommand != null && AppFeatures.Current.IsEditorVisible && mainWindow != null && mainWindow.ActiveModule != ActiveModule.Editor)
            {
                _changeActiveModuleCommand.Execute(ActiveModule.Editor);
            }

            // If there's no item...
            if (_item == null)
            {
                // Create a new project item to the current collection and edit it
                _item = items.AddItem();
                _item.IsPinned = true;
                _item.IsInEdition = true;
                _item.Document = Editor.EditorContext.Current.Document;

                _isLock = false;
                return;
            }
            // The item is already being edited
            else if (_item.IsInEdition)
            {
                _isLock = false;
                return;
            }

            // Display the thumbnail while the full image is being loaded
            Editor.Controls.Artboard artboard = Editor.EditorContext.Current.Editor.Artboard;
            artboard.FastImage = _item.Thumbnail;
            artboard.FastImageSize = new Size(_item.PixelWidth, _item.PixelHeight);
            // Lets input-priority work finish so that the thumbnail shows before the blocking
            // load.
            DispatcherHelper.WaitForPriority(System.Windows.Threading.DispatcherPriority.Input);

            _noticePane = new DownloadUploadNoticePane { Message = Resources.LoadingImageInformation, Progress = 1 };
            _noticePane.Cancelled += HandleDownloadNoticeCancelled;
            _noticePane.Closed += HandleDownloadNoticeClosed;
            ModalDialog.ShowModal(_noticePane, true, false);

            // Download the file first when it is not available locally
            if (_item.ElementInstance != null && !_item.IsDownloaded && string.IsNullOrEmpty(_item.TemporaryNgmFilename))
            {
                // Handlers go on before Download, so that a job finishing at once is not missed.
                _jobService.JobCompleted += HandleJobCompleted;
                _jobService.JobCancelled += HandleJobCancelled;
                _item.Download();
                if (_item.ElementInstance != null)
                    Telranix.MediaExpert.Browser.Extensions.Bind(_noticePane, DownloadUploadNoticePane.ProgressProperty, _item.DownloadJob, "Progress");
                return;
            }

            PrepareForEdition();
        }

        #endregion Internal methods
    }

    public class EMailMediaCommand : ProjectItemsCommand
    {
        internal override void DoWork(object parameter)
        {
            EMailPane pane = new EMailPane();
            ModalDialog.ShowModal(pane, true, true);
        }
    }
}
