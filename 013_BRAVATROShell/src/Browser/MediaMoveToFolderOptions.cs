/*
 * Dialog control that moves the selected media files into a new subfolder named by the user. On
 * load it picks as its anchor the first selected item from a present, offline source. Apply
 * creates the subfolder under that item's folder and moves each local selected file into it,
 * asking before it replaces an existing file. FolderName is checked on each change against the
 * characters that are invalid in file names, and InvalidPath exposes the result to the template.
 * Closing only raises the Closed event, and HandleJobCompleted copies downloaded items from the
 * cache into the same folder.
 */
using System.Windows;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Organizing;

namespace BRAVATRO.Shell.Browser {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class MediaMoveToFolderOptions : Control, IModalDialog {
        #region Variables

        /// <summary>
        /// The pattern and compiled regex are built once in the static constructor and shared by
        /// every instance.
        /// </summary>
        private static readonly string PathValidatorExpression;
        private static readonly Regex PathValidator;

        #endregion

        #region Events

        /// <summary>
        /// Raised by Close for both Apply and Cancel; the control does no other teardown.
        /// </summary>
        public event EventHandler Closed;

        #endregion

        #region Properties

        /// <summary>
        /// Must be set before the control loads, because the anchor item and the files to move come
        /// from its selection.
        /// </summary>
        public MediaView MediaView { get; set; }

        public static readonly DependencyProperty FolderNameProperty = DependencyProperty.Register("FolderName",
                                                                                                   typeof (string),
                                                                                                   typeof (
                                                                                                       MediaMoveToFolderOptions
                                                                                                       ),
                                                                                                   new UIPropertyMetadata
                                                                                                       (null,
                                                                                                        OnFolderNameChanged,
                                                                                                        OnFolderNameCoercion));

        /// <summary>
        /// Full path of the created subfolder, set by Apply before any file is moved or copied.
        /// </summary>
        public string DestinationFolder { get; set; }

        public ICommand ApplyCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public string FolderName {
            get { return (string) GetValue(FolderNameProperty); }
            set { SetValue(FolderNameProperty, value); }
        }

        private static void OnFolderNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var control = (MediaMoveToFolderOptions) d;
            var folderName = e.NewValue as string;
            // Empty or null names are not flagged here; e.g. "Trip" passes, while "a/b" fails
            // because '/' is an invalid file-name character.
            control.InvalidPath = !string.IsNullOrEmpty(folderName) && !PathValidator.IsMatch(folderName);
        }

        private static object OnFolderNameCoercion(DependencyObject d, object basevalue) {
            // ReSharper disable UnusedVariable
            var control = (MediaMoveToFolderOptions) d;
            // ReSharper restore UnusedVariable
            return (string) basevalue;
        }

        #region InvalidPath

        public static readonly DependencyProperty InvalidPathProperty =
            DependencyProperty.Register("InvalidPath", typeof (bool), typeof (MediaMoveToFolderOptions),
                                        new UIPropertyMetadata(false));

        public bool InvalidPath {
            get { return (bool) GetValue(InvalidPathProperty); }
            set { SetValue(InvalidPathProperty, value); }
        }

        #endregion

        #endregion

        #region Methods

        static MediaMoveToFolderOptions() {
            // Builds a character class of every invalid file-name character, each one escaped, and
            // wraps it as ^[^...]+$, so a name matches only if it has at least one character and
            // none of its characters is invalid.
            PathValidatorExpression = "^[^" + String.Join("",
                                                              Array.ConvertAll(Path.GetInvalidFileNameChars(),
                                                                               x => Regex.Escape(x.ToString()))) +
                                          "]+$";
            PathValidator = new Regex(PathValidatorExpression, RegexOptions.Compiled);

            DefaultStyleKeyProperty.OverrideMetadata(typeof (MediaMoveToFolderOptions),
                                                     new FrameworkPropertyMetadata(typeof (MediaMoveToFolderOptions)));
        }

        public MediaMoveToFolderOptions() {
            InvalidPath = false;
            Loaded += HandleMediaMoveToFolderOptionsLoaded;
            CancelCommand = new RelayCommand(OnCancelCommand);
            ApplyCommand = new RelayCommand(OnApplyCommand);
        }

        /// <summary>
        /// First selected item from a present, offline source; its folder becomes the parent of the
        /// new subfolder.
        /// </summary>
        private ElementInstance _entrance;
        /// <summary>
        /// Items still waiting on a completed job; HandleJobCompleted removes each one as it is
        /// copied.
        /// </summary>
        private List<ElementInstance> _items;

        private void HandleMediaMoveToFolderOptionsLoaded(object sender, RoutedEventArgs e) {
            if (MediaView == null) {
                return;
            }

            // Stays null when no selected item is local, and Apply then just closes.
            _entrance = MediaView.SelectedItems.FirstOrDefault(it => (it.MediaSource.IsPresent && !it.MediaSource.Source.IsOnline));
        }

        private void Close() {
            if (Closed != null) {
                Closed(this, EventArgs.Empty);
            }
        }

        protected void OnApplyCommand(object obj) {
            if(_entrance==null){
                Close();
                return;
            }

            var mediaSource = _entrance.MediaSource;
            // Precondition
            if (mediaSource == null || !mediaSource.IsPresent) {
                return;
            }

            switch (mediaSource.Source.IsOnline) {
                case true:
                    return;
            }

            string entranceFilename;
            string destination = FolderName;
            // An empty name is flagged as invalid instead of creating a folder.
            if (string.IsNullOrEmpty(destination)) {
                InvalidPath = true;
                return;
            }
            // Filepath[0] holds the item's folder, since MoveMedias joins it with Filename.
            entranceFilename = _entrance.Filepath[0];
            
            if (string.IsNullOrEmpty(entranceFilename) || string.IsNullOrEmpty(destination))
                return;

            // The parent must already exist as a directory; e.g. "C:\Photos" with FolderName
            // "Trip" gives "C:\Photos\Trip".
            string destinationfolder = Path.GetFullPath(entranceFilename);

            if (!Directory.Exists(Path.GetFullPath(destinationfolder))) {
                return;
            }

            destinationfolder += "\\";
            destinationfolder += destination;

            try {
                // CreateDirectory succeeds if the folder already exists; any failure, such as a
                // bad name or denied access, flags the path as invalid and keeps the dialog open.
                Directory.CreateDirectory(destinationfolder);
            }
            catch (Exception) {
                InvalidPath = true;
                return;
            }

            DestinationFolder = destinationfolder;

            // Files are moved before Close, so the event fires only after the moves.
            MoveMedias();
            Close();
        }

        protected void OnCancelCommand(object obj) {
            Close();
        }

        private void HandleJobCompleted(object sender, JobCompletedEventArgs e) {
            // Jobs whose element has no project item are ignored.
            ElementInstance elementInstance = e.Job.ElementInstance;

            ProjectItem item = ProjectItemCollection.Current.GetProjectItemByElementInstance(elementInstance);

            if (item == null) {
                return;
            }

            // Only items this dialog is waiting on are copied, each one once, because it is
            // removed after copying.
            if (_items.Contains(elementInstance)) {
                OnElementInstancesDownloaded(elementInstance);
                _items.Remove(elementInstance);
            }

            // After the last awaited item the handler unsubscribes itself from the job service.
            if (_items.Count <= 0) {
                JobService.Current.JobCompleted -= HandleJobCompleted;
            }
        }

        private void OnElementInstancesDownloaded(ElementInstance elementInstance) {
            // Copies the cached download into the destination folder under the item's file name
            // and overwrites any existing file. The path is registered with the media view first,
            // and copy failures from I/O or access rights are ignored.
            var cachedFilename = JobService.Current.CacheService.GetFilePath(elementInstance);
            var destinationPath = Path.Combine(DestinationFolder, elementInstance.Filename);

            try {
                MediaView.Current.AddSelectingElementInstanceFilename(destinationPath);
                File.Copy(cachedFilename, destinationPath, true);
            }
            catch (IOException) {
            }
            catch (UnauthorizedAccessException) {
            }
        }

        private void MoveMedias() {
            foreach (var it in MediaView.SelectedItems) {
                // Online items are skipped; only local files are moved.
                if (it.MediaSource.Source.IsOnline) {
                    // Not implementation at this time
                    continue;
                }

                // Items already in the destination folder are skipped, and the check is an exact
                // string comparison.
                if (it.Filepath[0] == DestinationFolder)
                    continue;

                var destinationPath = Path.Combine(DestinationFolder, it.Filename);
                // An existing target brings up a Yes/No prompt that defaults to No, and No skips
                // the item.
                if (File.Exists(destinationPath) && MessageBoxResult.No == MessageDialog.Show(string.
                    Format(Properties.Resources.AlreadyExistsDoYouWantToReplaceIt, destinationPath),
                                    Application.Current.MainWindow.Title, MessageBoxButton.YesNo,
                                    MessageBoxImage.Warning, MessageBoxResult.No))
                continue;
                // The source path is the item's folder joined with its file name.
                var entranceFilename = Path.Combine(it.Filepath[0], it.Filename);

                try {
                    // After a Yes the old file is deleted first, because File.Move does not
                    // overwrite.
                    if (File.Exists(destinationPath)) {
                        File.Delete(destinationPath);
                    }
                    MediaView.Current.AddSelectingElementInstanceFilename(destinationPath);
                    File.Move(entranceFilename, destinationPath);
                }
                catch (IOException) {
                    // A failed delete or move skips only that item; the rest still move and no
                    // error is shown.
                    continue;
                }
                catch (UnauthorizedAccessException) {
                    continue;
                }
            }
        }
        #endregion
    }
}
