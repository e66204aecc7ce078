/*
 * Code-behind for the shell's main window. It switches between a browser, an editor and a create
 * module, persists window and media-tray state, and opens photos handed to it on the command line
 * or through a window message. The constructor binds two services from application resources and
 * hooks Loaded, SourceInitialized and the media inspector. Loaded then parses the arguments, picks
 * the starting module, assigns MediaSourcesService (whose change callback starts sources and later
 * loads the project tray) and creates the one-second timer that debounces tray-height saves.
 * ActiveModule's change callback shows one module host and syncs the radio buttons. Project-studio
 * state is set by EditCommandLinePhoto, cleared when that item's reset completes, and consulted by
 * CanClose.
 */
namespace BRAVATRO.Shell {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Telranix.MediaExpert.Browser;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.FileTypes;
    using BRAVATRO.Shell.Editor.FileOperations;
    using BRAVATRO.Shell.Browser;
    using BRAVATRO.Shell.Commands;
    using BRAVATRO.Shell.Controls;
    using BRAVATRO.Shell.Editor;
    using BRAVATRO.Shell.Interop;
    using BRAVATRO.Shell.Settings;
    using Telranix.MediaExpert.Browser.Organizing;
    using Telranix.MediaExpert.Browser.Indexing;
    using Telranix.MediaExpert.Browser.Helpers;

    using Helper = Telranix.MediaExpert.Browser.Helpers.Helper;
    using Path = System.IO.Path;
    using Debugger = System.Diagnostics.Debugger;

    public partial class MainWindow {
        public MainWindow() {
            _notificationSb = new StringBuilder();
            // Binding ChangeActiveModuleCommand to the shared resource runs
            // HandleChangeActiveModuleCommandChanged, which gives that command a reference to this
            // window. The settings service resolves the same way and is what OnStateChanged,
            // OnApplyTemplate and the tray handlers read.
            SetResourceReference(ChangeActiveModuleCommandProperty, "ChangeActiveModuleCommand");
            SetResourceReference(ShellSettingsServiceProperty, "ShellSettingsService");
            // Sets Icon and adds ApplicationLogoBrush to the application resources before
            // InitializeComponent loads the window's markup.
            LoadWindowIcon();
            InitializeComponent();

            // Reads the static Current service rather than the ShellSettingsService property. The
            // maximized flag it checks is written back by OnStateChanged on every state change.
            if (ShellSettingsService.Current.Settings.IsMaximized) { WindowState = WindowState.Maximized; }

            Loaded += HandleMainWindowLoaded;
            Unloaded += HandleMainWindowUnloaded;
            SourceInitialized += WinSourceInitialized;
            // A static event. The handler only queues work on this window's dispatcher, so the
            // dialog it may show opens on the UI thread whichever thread raises the event.
            MediaInspectorQueue.UnsupportedDetected += HandleUnsupportedDetected;
        }

        #region Events

        /// <summary>
        ///     Occurs when the <see cref="ActiveModule" /> of the <see cref="MainWindow" /> changes.
        /// </summary>
        public event EventHandler ActiveModuleChanged;

        #endregion

        #region Dependency Properties

        /// <summary>
        ///     Identifies the <see cref="ActiveModule" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ActiveModuleProperty =
            DependencyProperty.Register("ActiveModule", typeof(ActiveModule), typeof(MainWindow),
                                        new UIPropertyMetadata(ActiveModule.Browser, HandleActiveModuleChanged));

        /// <summary>
        ///     Identifies the <see cref="ChangeActiveModuleCommand" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChangeActiveModuleCommandProperty =
            DependencyProperty.Register("ChangeActiveModuleCommand", typeof(ChangeActiveModuleCommand),
                                        typeof(MainWindow),
                                        new UIPropertyMetadata(HandleChangeActiveModuleCommandChanged));

        /// <summary>
        ///     Identifies the <see cref="IsProjectPaneExpanded" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsProjectPaneExpandedProperty =
            DependencyProperty.Register("IsProjectPaneExpanded", typeof(bool), typeof(MainWindow),
                                        new UIPropertyMetadata(false, HandleIsProjectPaneExpandedChanged));

        /// <summary>
        ///     Identifies the <see cref="IsFromPojectStudio" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFromPojectStudioProperty =
            DependencyProperty.Register("IsFromPojectStudio", typeof(bool), typeof(MainWindow),
                                        new UIPropertyMetadata());

        /// <summary>
        ///     Identifies the <see cref="IsCutOut" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCutOutProperty =
            DependencyProperty.Register("IsCutOut", typeof(bool), typeof(MainWindow),
                                        new UIPropertyMetadata(HandleIsCutOutChanged));

        /// <summary>
        ///     Identifies the <see cref="IsShowReturnToProjectStudio" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsShowReturnToProjectStudioProperty =
            DependencyProperty.Register("IsShowReturnToProjectStudio", typeof(bool), typeof(MainWindow),
                                        new UIPropertyMetadata());

        /// <summary>
        ///     Identifies the <see cref="MediaSourcesService" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty MediaSourcesServiceProperty =
            DependencyProperty.Register("MediaSourcesService", typeof(MediaSourcesService), typeof(MainWindow),
                                        new UIPropertyMetadata(HandleMediaSourcesServiceChanged));

        /// <summary>
        ///     Identifies the <see cref="MediaTrayHeight" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty MediaTrayHeightProperty =
            DependencyProperty.Register("MediaTrayHeight", typeof(double), typeof(MainWindow),
                                        new UIPropertyMetadata(132d, HandleMediaTrayHeightChanged));

        /// <summary>
        ///     Identifies the <see cref="ProcessingInfo" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProcessingInfoProperty =
            DependencyProperty.Register("ProcessingInfo", typeof(string), typeof(MainWindow), new UIPropertyMetadata());

        /// <summary>
        ///     Identifies the <see cref="ShellSettingsService" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShellSettingsServiceProperty =
            DependencyProperty.Register("ShellSettingsService", typeof(ShellSettingsService), typeof(MainWindow),
                                        new UIPropertyMetadata());

        /// <summary>
        ///     Identifies the <see cref="Version" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty VersionProperty =
            DependencyProperty.Register("Version", typeof(string), typeof(MainWindow),
                                        new UIPropertyMetadata("1.0"));

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets a value indicating the <see cref="ActiveModule" /> object displayed in main window.
        /// </summary>
        public ActiveModule ActiveModule { get { return (ActiveModule)GetValue(ActiveModuleProperty); } set { SetValue(ActiveModuleProperty, value); } }

        /// <summary>
        ///     Gets or sets an object to change the <see cref="ActiveModule" /> used in the main window.
        /// </summary>
        /// <value>
        ///     The choose module command.
        /// </value>
        public ChangeActiveModuleCommand ChangeActiveModuleCommand { get { return (ChangeActiveModuleCommand)GetValue(ChangeActiveModuleCommandProperty); } set { SetValue(ChangeActiveModuleCommandProperty, value); } }

        /// <summary>
        ///     Gets or sets a value that determines whether the project pane is expanded or collapsed.
        /// </summary>
        public bool IsProjectPaneExpanded { get { return (bool)GetValue(IsProjectPaneExpandedProperty); } set { SetValue(IsProjectPaneExpandedProperty, value); } }

        /// <summary>
        ///     Gets or sets a value indicated if call from automation / cut out fonctionality
        /// </summary>
        public bool IsFromPojectStudio { get { return (bool)GetValue(IsFromPojectStudioProperty); } set { SetValue(IsFromPojectStudioProperty, value); } }

        /// <summary>
        ///     Gets or sets a value that determines if the cut out module is used in the editor.
        /// </summary>
        public bool IsCutOut { get { return (bool)GetValue(IsCutOutProperty); } set { SetValue(IsCutOutProperty, value); } }

        /// <summary>
        ///     Gets a value that determines if the user is from projectstudio and opened the Editor
        ///     or from the browse and do a right click edit
        /// </summary>
        public bool IsShowReturnToProjectStudio { get { return (bool)GetValue(IsShowReturnToProjectStudioProperty); } set { SetValue(IsShowReturnToProjectStudioProperty, value); } }

        /// <summary>
        ///     Gets a value indicating if the media source settings window is opened.
        /// </summary>
        public bool IsMediaSourcesSettingsVisible { get; set; }

        /// <summary>
        /// Path of the photo passed with -file. SaveAndReturnToProjectStudio writes the edited
        /// bitmap here, and CanClose and the reset handler touch its last access time.
        /// </summary>
        internal string ProjectStudioCommandLineFilename;

        /// <summary>
        /// Tray item created for that photo. It is non-null from EditCommandLinePhoto until the
        /// item's ResetCompleted, and CanClose uses it to exclude the item from its dirty check.
        /// </summary>
        internal ProjectItem ProjectStudioProjectItem;

        /// <summary>
        ///     Object that describe a source, such as file, internet and archive source.
        /// </summary>
        public MediaSourcesService MediaSourcesService { get { return (MediaSourcesService)GetValue(MediaSourcesServiceProperty); } set { SetValue(MediaSourcesServiceProperty, value); } }

        /// <summary>
        ///     Gets or sets the height of the media tray.
        /// </summary>
        public double MediaTrayHeight { get { return (double)GetValue(MediaTrayHeightProperty); } set { SetValue(MediaTrayHeightProperty, value); } }

        /// <summary>
        ///     Gets or sets the processing information on media.
        /// </summary>
        public string ProcessingInfo { get { return (string)GetValue(ProcessingInfoProperty); } set { SetValue(ProcessingInfoProperty, value); } }

        /// <summary>
        ///     Gets or sets shell settings.
        /// </summary>
        public ShellSettingsService ShellSettingsService { get { return (ShellSettingsService)GetValue(ShellSettingsServiceProperty); } set { SetValue(ShellSettingsServiceProperty, value); } }

        /// <summary>
        ///     Application version .
        /// </summary>
        public string Version { get { return (string)GetValue(VersionProperty); } set { SetValue(VersionProperty, value); } }

        #endregion

        #region Methods

        public void CloseApplicationWithoutSave() {
            // Makes HandleWindowClosing skip CanClose, so this close never shows the multi-save
            // pane.
            _closeWithoutSave = true;
            Close();
        }

        /// <summary>
        /// Decides whether the window may close. A project-studio session whose only dirty item can
        /// be its own photo closes at once; otherwise any dirty tray item blocks the close and
        /// shows the multi-save pane instead.
        /// </summary>
        private bool CanClose() {
            // Computed from the tray collection before the project-studio shortcut, so the
            // shortcut can still allow closing when this is true because only the project-studio
            // item is dirty.
            bool isDirty = ProjectPane.ProjectItemCollection.Any(a => a.IsDirty);
            if (ProjectStudioProjectItem != null && IsFromPojectStudio) {
                var isNotDirty = !ProjectItemCollection.Current.Any(projectItem => projectItem != ProjectStudioProjectItem && projectItem.IsDirty);
                if (isNotDirty) {
                    // Touches the command-line file's last access time, as
                    // HandleProjectStudioProjectItemResetCompleted also does, then allows the
                    // close without prompting.
                    File.SetLastAccessTime(ProjectStudioCommandLineFilename, DateTime.Now);
                    return true;
                }
            }

            if (isDirty) {
                // The pane is cached so repeated close attempts reuse one instance;
                // HandleMultiSavePaneClosed clears the field once it closes.
                if (_multiSavePane == null) {
                    _multiSavePane = new MultiDocumentSavePane();
                    _multiSavePane.Closed += HandleMultiSavePaneClosed;
                }

                ModalDialog.ShowModal(_multiSavePane, true, false);
                // Returning false makes HandleWindowClosing cancel this close while the pane is
                // shown.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Close is always available; the actual veto happens in HandleWindowClosing through
        /// CanClose.
        /// </summary>
        private void CanExecuteClose(object sender, CanExecuteRoutedEventArgs e) { e.CanExecute = true; }

        /// <summary>
        /// Asks the open toolbox and then the decorator pane to cancel, with prompting allowed.
        /// Because of the short-circuit, the pane is not asked if the toolbox refuses. On refusal
        /// the clicked radio button is unchecked and the caller leaves the module unchanged.
        /// </summary>
        private static bool CloseOpenedEditorPane(RadioButton button) {
            if (!ToolboxControl.CancelCurrentToolbox(true) || !DecoratorPane.CancelCurrentPane(true)) {
                button.IsChecked = false;
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Edits the command line options if present.
        /// </summary>
        /// <param name="param">The param.</param>
        /// <param name="file">The path after -file as given (it may hold spaces); else it is read from param.</param>
        public void EditCommandLinePhoto(string param, string file = null) {
            // Splitting on single spaces also splits a path holding spaces, so such a path
            // survives only when passed in file. Example: "shell.exe -pa -file C:\a.jpg -crop"
            // gives filename C:\a.jpg, isCrop true and IsFromPojectStudio true; switches match in
            // any letter case.
            string[] parameters = param.Split(' ');
            bool closeWithoutSave = parameters.Contains("-cancel", StringComparer.OrdinalIgnoreCase);
            // When -file is absent or is the last token, the bounds test leaves filename null.
            int i = parameters.IndexOf("-file", StringComparer.OrdinalIgnoreCase);
            string filename = file ?? (i >= 0 && i + 1 < parameters.Length ? parameters[i + 1] : null);
            bool isCrop = parameters.Contains("-crop", StringComparer.OrdinalIgnoreCase);
            // -cancel overrides -pa, so a cancel request never marks the window as opened from
            // project studio.
            IsFromPojectStudio = parameters.Contains("-pa", StringComparer.OrdinalIgnoreCase) && !closeWithoutSave;
            // Cancel path: drops any open toolbox and pane without prompting (false, unlike the
            // true used by CloseOpenedEditorPane) and resets the current project-studio item. It
            // returns before any file is loaded.
            if (closeWithoutSave) {
                ToolboxControl.CancelCurrentToolbox(false);
                DecoratorPane.CancelCurrentPane(false);
                if (ProjectStudioProjectItem != null) {
                    ProjectStudioProjectItem.Reset(true);
                }

                    return;
            }

            // File.Exists is false for a null or missing path, so an unknown file is ignored and
            // no project-studio state changes.
            if (!File.Exists(filename)) { return; }
            ProjectStudioCommandLineFilename = filename;
            string extension = Path.GetExtension(filename);
            // The loader is chosen by the file extension alone.
            var fileType = FileTypesService.Current.GetFileType(extension);
            var documentFile = fileType.Load(filename);
            var document = documentFile.Document;
            document.Filename = filename;
            // A new tray item is added for the photo. Its ResetCompleted handler is what later
            // clears ProjectStudioProjectItem and both project-studio flags.
            ProjectStudioProjectItem = Browser.ProjectItemCollection.Current.AddItem(null);
            ProjectStudioProjectItem.Filename = ProjectStudioProjectItem.Uri = document.Filename;
            ProjectStudioProjectItem.ResetCompleted += HandleProjectStudioProjectItemResetCompleted;
            // If the resource is missing or of another type, the as-cast yields null and the photo
            // is added to the tray without being opened for editing.
            var command = Application.Current.FindResource("EditProjectItemCommand") as EditProjectItemCommand;
            if (command != null) { command.Execute(ProjectStudioProjectItem); }

            // Crop requests first switch to the Adjustments pane, then expand the crop toolbox at
            // ApplicationIdle priority, so that step waits until the dispatcher has gone idle
            // after the pane switch.
            if (isCrop) {
                var activePaneCommand = MainPane.Current.ChangeActivePaneCommand;
                if (activePaneCommand != null) { activePaneCommand.Execute("Adjustments"); }

                    Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(OpenCropToolBox));
            }

            // Runs on every path that loaded a file, with or without crop.
            FileOperationsService.Current.SetArtboard();
        }

        /// <summary>
        /// Entering the editor: when the browser has a selection and the editor holds an
        /// unmodified, empty document, the selection goes through EditProjectItemCommand with a
        /// null parameter; otherwise the module simply switches to Editor.
        /// </summary>
        private void EditorRadioButtonClicked() {
            ObservableCollection<ElementInstance> selectedItems = Telranix.MediaExpert.Browser.Organizing.MediaView.Current.SelectedItems;
            Document document = EditorContext.Current.Document;
            // The document is treated as an ElementGroup, and a Children count of 0 is what counts
            // as empty here.
            if (selectedItems.Count > 0 && document != null && !document.IsDirty && ((Telranix.MediaExpert.Editor.ElementGroup)document).Children.Count == 0) {
                var begin = Application.Current.FindResource("EditProjectItemCommand") as EditProjectItemCommand;
                if (begin != null) { begin.Execute(null); }
            }
            else {
                ActiveModule = ActiveModule.Editor;
                // Re-evaluates CanExecute of commands whose availability depends on the active
                // module.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Runs once for the item created in EditCommandLinePhoto. It unsubscribes itself first,
        /// clears both project-studio flags, touches the command-line file's access time and
        /// forgets the item; from then on CanClose applies its normal dirty check.
        /// </summary>
        private void HandleProjectStudioProjectItemResetCompleted(object sender, EventArgs e) {
            ProjectStudioProjectItem.ResetCompleted -= HandleProjectStudioProjectItemResetCompleted;
            IsShowReturnToProjectStudio = false;
            IsFromPojectStudio = false;
            File.SetLastAccessTime(ProjectStudioCommandLineFilename, DateTime.Now);
            ProjectStudioProjectItem = null;
        }

        /// <summary>
        /// Shows the raw-decoder download dialog at most once. The flag is tested before queueing
        /// and again inside the queued action, because several detections can be queued before the
        /// first runs, and nothing in this class resets it.
        /// </summary>
        private void HandleUnsupportedDetected(Media media) {
            if (_isUnsupportedDetected) { return; }
            var filename = media.Filename;
            if (string.IsNullOrEmpty(filename)) { return; }
            var action = new Action(delegate {
                if (_isUnsupportedDetected) { return; }
                // Only raw file types whose decoder reports as not installed set the flag. Other
                // unsupported media leave it false, so a later raw file can still trigger the
                // dialog.
                var ft = FileTypesService.Current.GetFileTypeFromFilename(filename) as RawFileType;
                if (ft == null || ft.VerifyIsInstalled()) { return; }
                _isUnsupportedDetected = true;
                var dialog = new DownloadRawPhotoDecoderOptions { MediaView = Telranix.MediaExpert.Browser.Organizing.MediaView.Current, RawFileType = ft };
                ModalDialog.ShowModal(dialog, true, true);
            });
            
            // Background priority lets pending input and rendering finish before the modal dialog
            // opens.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, action);
        }

        protected override void OnStateChanged(EventArgs e) {
            base.OnStateChanged(e);
            // Persists the maximized flag, which the constructor reads on the next start.
            // Minimizing or restoring stores false.
            ShellSettingsService.Settings.IsMaximized = WindowState == WindowState.Maximized;
            ShellSettingsService.Save();
        }

        private static void OpenCropToolBox() {
            var toolboxControl = ToolboxControl.CropToolboxControl;
            if (toolboxControl != null) { toolboxControl.IsExpanded = true; }
        }

        /// <summary>
        /// Returns text such as "MegaPixel: 24" for an EditorMaxPixel of 24000000. Off the UI
        /// thread, when the service or settings are missing, or when any step throws, it returns
        /// null, so WriteExceptionToLog can call it from any thread.
        /// </summary>
        private static string GetEditorMaxSize() {
            try {
                if (!Application.Current.Dispatcher.CheckAccess()) { return null; }
                var service = ShellSettingsService.Current;
                if (service == null) { return null; }
                var settings = service.Settings;
                if (settings == null) { return null; }
                return "MegaPixel: " + settings.EditorMaxPixel / 1e6;
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Uses the WinForms Application.ProductVersion, which reports the entry assembly's product
        /// version; it is shown as Version and written in the log.
        /// </summary>
        private static string GetProductVersion() { return System.Windows.Forms.Application.ProductVersion; }

        /// <summary>
        /// Maps shortcuts to application-resource commands. Each test overwrites command, so the
        /// last matching rule wins and only that command runs; parameter is set only by the
        /// file-operation shortcuts.
        /// </summary>
        private void HandleKeyDown(object sender, KeyEventArgs e) {
            ICommand command = null;
            object parameter = null;
            var k = e.Key;
            bool control = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            bool shiftPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            if (k == Key.F1) { command = Application.Current.FindResource("ShowHelpCommand") as ICommand; }

            // Ctrl+Tab moves to the next tray item and Ctrl+Shift+Tab to the previous one, in any
            // module.
            if (control && k == Key.Tab) { command = Application.Current.FindResource(shiftPressed ? "EditPreviousProjectItemCommand" : "EditNextProjectItemCommand") as ICommand; }

            if (ActiveModule == ActiveModule.Browser) {
                // In the browser only Ctrl with the numeric-pad plus key pins media; in the editor
                // the same key zooms in with or without Ctrl.
                if (control && k == Key.Add) {
                    command = Application.Current.FindResource("PinMediaCommand") as ICommand;
                }
            }

            if (ActiveModule == ActiveModule.Editor) {
                if (k == Key.OemMinus || k == Key.Subtract) { command = Application.Current.FindResource("SetZoomOutCommand") as ICommand; }

                if (k == Key.OemPlus || k == Key.Add) { command = Application.Current.FindResource("SetZoomInCommand") as ICommand; }

                if ((control && k == Key.D0) || (control && k == Key.NumPad0)) { command = Application.Current.FindResource("AutoFitToSelectionCommand") as ICommand; }

                if ((control) && (k == Key.A)) { command = Application.Current.FindResource("SelectAllCommand") as ICommand; }

                // Escape also clears the selection, with or without modifiers.
                if ((control && k == Key.D) || k == Key.Escape) { command = Application.Current.FindResource("ClearSelectionsCommand") as ICommand; }

                if ((control && k == Key.C)) { command = Application.Current.FindResource("CopyCommand") as ICommand; }

                if ((control && k == Key.X)) { command = Application.Current.FindResource("CutCommand") as ICommand; }

                if ((control && k == Key.V)) { command = Application.Current.FindResource("PasteCommand") as ICommand; }

                if ((control && k == Key.G)) { command = Application.Current.FindResource("GroupElementsCommand") as ICommand; }

                if ((control && k == Key.U)) { command = Application.Current.FindResource("UngroupElementsCommand") as ICommand; }

                if ((control && k == Key.Z)) { command = Application.Current.FindResource("UndoCommand") as ICommand; }

                if ((control && k == Key.Y)) { command = Application.Current.FindResource("RedoCommand") as ICommand; }

                if (k == Key.Delete) { command = Application.Current.FindResource("DeleteCommand") as ICommand; }

                // Oem4 and Oem6 are the bracket keys on a US layout. Adding Shift sends the
                // element all the way to the back or front instead of one step.
                if ((control && k == Key.Oem4)) { command = Application.Current.FindResource(shiftPressed ? "SendElementToBackCommand" : "SendElementBackwardCommand") as ICommand; }

                if ((control && k == Key.Oem6)) { command = Application.Current.FindResource(shiftPressed ? "BringElementToFrontCommand" : "BringElementForwardCommand") as ICommand; }

                // The three file shortcuts share one command and pass the operation's Type as its
                // parameter.
                if ((control && k == Key.S)) {
                    command = Application.Current.FindResource("EditorFileOperationCommand") as ICommand;
                    parameter = typeof(FileOperationSave);
                }

                if (control && k == Key.P) {
                    command = Application.Current.FindResource("EditorFileOperationCommand") as ICommand;
                    parameter = typeof(FileOperationPrint);
                }

                if (control && (k == Key.O)) {
                    command = Application.Current.FindResource("EditorFileOperationCommand") as ICommand;
                    parameter = typeof(FileOperationOpen);
                }
            }

            // e.Handled stays false, so the key event keeps routing after the command runs.
            if (command != null) { command.Execute(parameter); }
        }

        /// <summary>
        /// Startup work that runs once: it unsubscribes itself, parses the command line, picks the
        /// starting module and runs first-start setup. It then assigns the media sources service,
        /// creates the tray-height timer, fills the module placeholders and queues an update check.
        /// </summary>
        private void HandleMainWindowLoaded(object sender, RoutedEventArgs e) {
            Loaded -= HandleMainWindowLoaded;
            Version = GetProductVersion();
            KeyDown += HandleKeyDown;
            string[] arguments = Environment.GetCommandLineArgs();
            // EditCommandLinePhoto scans the joined string for switches, but the -file path is
            // passed separately from the argument array so a path with spaces stays whole.
            // Example: [shell.exe, -file, C:\My Photos\a.jpg] passes C:\My Photos\a.jpg.
            string param = string.Join(" ", arguments);
            bool hasInputFile = arguments.Contains("-file", StringComparer.OrdinalIgnoreCase);
            bool isLaunchFromPortrayPro = arguments.Contains("-pa", StringComparer.OrdinalIgnoreCase);
            // If -file is missing, IndexOf gives -1 and so 0, but hasInputFile guards the call. If
            // -file is the last argument the index equals Length and null is passed, and the token
            // parsing then finds no path either.
            int fileIndex = arguments.IndexOf("-file", StringComparer.OrdinalIgnoreCase) + 1;
            if (hasInputFile && AppFeatures.Current.IsEditorVisible) { EditCommandLinePhoto(param, fileIndex < arguments.Length ? arguments[fileIndex] : null); }

            // Only ever sets IsCutOut to true here; its change callback syncs the Editor and
            // CutOut buttons.
            if (AppFeatures.Current.IsCutOutVisible) { IsCutOut = AppFeatures.Current.IsCutOutVisible; }

            // When the create module is the only one enabled, it becomes active. A build without
            // the browser opens in the editor, and every other build keeps the default Browser
            // module.
            if (!AppFeatures.Current.IsBrowseVisible && !AppFeatures.Current.IsEditorVisible && !AppFeatures.Current.IsCutOutVisible && AppFeatures.Current.IsAldeTro) {
                ActiveModule = ActiveModule.Create;
            }
            else if (!AppFeatures.Current.IsBrowseVisible) { ActiveModule = ActiveModule.Editor; }

            // Launching with -pa suppresses the welcome screen but still runs default source
            // setup.
            ProcessFirstStart(!isLaunchFromPortrayPro);
            // Assigning the service runs HandleMediaSourcesServiceChanged, which starts sources
            // and schedules the tray load. If ProcessFirstStart already assigned the same
            // instance, the equal value raises no second change.
            if (!Helper.IsInDesignMode) { MediaSourcesService = MediaSourcesService.Current; }

            // The timer exists only from here on, so height changes made before this line start no
            // save.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += HandleTimerTick;
            EditorWindows.Current.Editor = EditorContext.Current.Editor;
            EditorWindows.Current.MainWindow = this;
            BrowsePlaceHolder.Content = AppFeatures.Current.IsBrowseVisible ? new Browse() : null;
            AldeTroPlaceHolder.Content = AppFeatures.Current.IsAldeTro ? new BRAVATRO.Shell.AldeTro.AldeTro() : null;
            // Newly plugged devices reach HandleSourceArrived from now on.
            MediaSourcesService.SourceArrived += HandleSourceArrived;
            Action checkForUpdates =
               delegate {
                   var command = Application.Current.TryFindResource("CheckForUpdatesCommand") as ICommand;
                   if (command != null) { command.Execute(true); }
               };
            // Queued at normal priority, so the update check starts after this handler returns;
            // true is the command's parameter.
            Dispatcher.BeginInvoke(checkForUpdates);
        }

        /// <summary>
        /// Stops the tray service when the window unloads.
        /// </summary>
        private void HandleMainWindowUnloaded(object sender, RoutedEventArgs e) { TrayService.Stop(); }

        /// <summary>
        /// Offers to configure a newly arrived device. It is skipped while the sources settings
        /// window is open and for sources that already have a MediaSource. The shown name adds the
        /// volume label: name E:\ with label CAMERA gives "E:\ (CAMERA)".
        /// </summary>
        private void HandleSourceArrived(object sender, SourceManipulationEventArgs e) {
            if (IsMediaSourcesSettingsVisible) { return; }
            var source = e.Source;
            var mediaSource = source.MediaSource;
            if (mediaSource != null) { return; }
            var name = string.IsNullOrEmpty(source.VolumeLabel) ? source.Name : string.Format("{0} ({1})", source.Name, source.VolumeLabel);
            var value = MessageDialog.Show(string.Format(Properties.Resources.NewDeviceDetected,name), Application.Current.MainWindow.Title, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk,
                                           MessageBoxResult.OK);
            if (value != MessageBoxResult.OK) { return; }
            var command = Application.Current.TryFindResource("ShowMediaSourcesSettingsDialogCommand") as ShowMediaSourcesSettingsDialogCommand;
            if (command == null) { return; }
            // New or inactive sources have media display turned off before the settings dialog
            // opens for them.
            if (source.IsNew || !source.IsActive) { source.IsDisplayMediaActive = false; }
            command.Execute(source);
        }

        private void HandleMultiSavePaneClosed(object sender, EventArgs e) {
            // Forgets the pane, so the next blocked close creates a fresh one.
            _multiSavePane.Closed -= HandleMultiSavePaneClosed;
            _multiSavePane = null;
        }

        /// <summary>
        /// Fires once per burst of height changes and stops itself at once. The height is saved
        /// only while the tray is expanded, since a collapsed tray's height is NaN. A NaN that
        /// still arrives is stored as 0, which OnApplyTemplate treats as unset on the next start.
        /// </summary>
        private void HandleTimerTick(object sender, EventArgs e) {
            _timer.Stop();
            if (!IsProjectPaneExpanded) { return; }
            ShellSettingsService.Settings.MediaTrayHeight = double.IsNaN(MediaTrayHeight)
                                                            ? 0
                                                            : (decimal)MediaTrayHeight;
            ShellSettingsService.Save();
        }

        private void HandleWindowClosing(object sender, CancelEventArgs e) {
            // A close started by CloseApplicationWithoutSave skips the dirty check entirely.
            if (_closeWithoutSave) { return; }
            bool isClosingAllowed = CanClose();
            e.Cancel = !isClosingAllowed;
        }

        /// <summary>
        /// Loads the project tray only after every source with an uninitialized MediaSource reports
        /// Initialized. Sources without a MediaSource, or already initialized, are dropped from the
        /// pending list. The others get a handler that removes its source and unsubscribes, and the
        /// last one to finish triggers the load. With nothing pending, the tray loads at once.
        /// </summary>
        private static void InitializeProjectPane() {
            var mediaSourcesService = MediaSourcesService.Current;
            var sources = mediaSourcesService.Sources.ToList();
            EventHandler handler = null;
            handler = (o, e) => {
                var mediaSource = (Telranix.MediaExpert.Browser.Indexing.MediaSource)o;
                sources.Remove(mediaSource.Source);
                mediaSource.Initialized -= handler;
                if (sources.Count == 0) { LoadProjectPane(); }
            };
            // Iterating backwards keeps RemoveAt from shifting entries not yet visited.
            for (int i = sources.Count - 1; i > -1; i--) {
                var source = sources[i];
                var mediaSource = source.MediaSource;
                if ((mediaSource == null) || mediaSource.IsInitialized) { sources.RemoveAt(i); }
                else { mediaSource.Initialized += handler; }
            }

            if (sources.Count == 0) { LoadProjectPane(); }
        }

        private static void LoadProjectPane() {
            // The sources' instances reach the media view from their queues at Background priority: the tray,
            // which finds its items there, loads after them.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(LoadProjectItems));
        }

        /// <summary>
        /// Reads the saved tray from the project file. A missing, unreadable or malformed file is
        /// ignored and the tray stays as it was; FileNotFoundException is itself an IOException.
        /// </summary>
        private static void LoadProjectItems() {
            var projectPane = ProjectPane.Current;
            if (projectPane == null) { return; }
            try { projectPane.ProjectItemCollection.Load(AppEnvironment.ProjectFileName); }
            catch (FileFormatException) { } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        /// <summary>
        ///     Method to load window icon
        /// </summary>
        private void LoadWindowIcon() {
            // Copies the embedded icon into memory and decodes it. The first frame becomes both
            // the window Icon and the ApplicationLogoBrush image.
            byte[] icon;
            var assembly = Assembly.GetEntryAssembly();
            using (var stream = assembly.GetManifestResourceStream("BRAVATRO.PE.ico")) {
                icon = new byte[stream.Length];
                stream.Read(icon, 0, icon.Length);
            }

            var ms = new MemoryStream(icon);
            // With BitmapCacheOption.None, the frame reads from ms on demand, so the memory stream
            // is kept open rather than disposed.
            var logo = BitmapDecoder.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.None);
            var frame = logo.Frames[0];
            Icon = frame;
            Application.Current.Resources.Add("ApplicationLogoBrush",
                                               new System.Windows.Media.ImageBrush {
                                                   Stretch = System.Windows.Media.Stretch.Uniform,
                                                   ImageSource = frame
                                               });
        }

        private void MoveWindow(object sender, MouseButtonEventArgs e) {
            // Left button only: a double click toggles maximized and normal, and a single press
            // drags the window.
            if (e.ChangedButton != MouseButton.Left) { return; }
            if (e.ClickCount == 2) { SwitchWindowState(); }
            else { DragMove(); }
        }

        /// <summary>
        /// Restores the tray from settings. A missing or zero saved height is first seeded from the
        /// current height, or 132 when that is NaN or 0, and saved; a fresh install thus stores
        /// 132. Setting IsProjectPaneExpanded to true runs its callback, which also sets the height
        /// and saves. A collapsed tray ends with height NaN.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            var settings = ShellSettingsService.Settings;
            if (settings.MediaTrayHeight.GetValueOrDefault() == 0m) {
                if (double.IsNaN(MediaTrayHeight) || MediaTrayHeight == 0) { MediaTrayHeight = 132; }
                settings.MediaTrayHeight = (decimal)MediaTrayHeight;
                ShellSettingsService.Save();
            }

            MediaTrayHeight = (double)settings.MediaTrayHeight.GetValueOrDefault();
            IsProjectPaneExpanded = settings.IsMediaTrayExpanded;
            if (!IsProjectPaneExpanded) { MediaTrayHeight = double.NaN; }

            // A build without the tray always ends collapsed, whatever was saved; if it was
            // expanded, the callback also saves the collapsed state.
            if (!AppFeatures.Current.IsTrayVisible) {
                IsProjectPaneExpanded = false;
                MediaTrayHeight = double.NaN;
            }
        }

        protected override void OnClosed(EventArgs e) {
            // Runs for any close that went through, including CloseApplicationWithoutSave, so the
            // tray is always written on exit.
            base.OnClosed(e);
            SaveProjectPane();
        }

        private void OnClose(object sender, ExecutedRoutedEventArgs e) { Close(); }

        /// <summary>
        /// First-start handling, run only while ShowWelcomeScreen is set. On the first
        /// browse-enabled run, it builds default file-source settings for the first special folder,
        /// using the source named after that folder's root (C:\ for C:\Users\Pictures). If those
        /// settings cannot be created, the welcome screen is skipped too.
        /// </summary>
        private void ProcessFirstStart(bool showWelcomeScreen) {
            if (ShellSettingsService == null || !ShellSettingsService.Settings.ShowWelcomeScreen) { return; }
            MediaSourcesService = MediaSourcesService.Current;
            string p = MediaSourcesService.SpecialFolders.First();
            var source = MediaSourcesService.Sources.FirstOrDefault(s => s.Name == Path.GetPathRoot(p));
            if (AppFeatures.Current.IsBrowseVisible && !ShellSettingsService.Settings.IsInitialized) {
                var settings = new FileMediaSourceSettings();
                if (!settings.CreateDefaultSettings(source, MediaSourcesService, p)) { return; }
            }


            // Queued at ApplicationIdle, so the welcome dialog opens once startup work has
            // drained.
            if (!showWelcomeScreen) { return; }
            Action welcome =
                delegate {
                    var showWelcomeScreen1 = new WelcomeScreen { ShellSettingsService = ShellSettingsService };
                    ModalDialog.ShowModal(showWelcomeScreen1, false, true);
                };
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, welcome);
        }

        private void RadioButtonBrowseChecked(object sender, RoutedEventArgs e) {
            // Each radio handler first lets CloseOpenedEditorPane veto the switch. On a veto the
            // clicked button is unchecked and the module stays as it was.
            if (!CloseOpenedEditorPane(RadioButtonBrowse)) { return; }
            ActiveModule = ActiveModule.Browser;
            CommandManager.InvalidateRequerySuggested();
        }

        private void RadioButtonCutOutChecked(object sender, RoutedEventArgs e) {
            if (!CloseOpenedEditorPane(RadioButtonCutOut)) { return; }
            // IsCutOut is set after EditorRadioButtonClicked, so its change callback syncs the
            // Editor and CutOut buttons against the module as it now stands; the editor then shows
            // the CutOuts pane.
            EditorRadioButtonClicked();
            IsCutOut = true;
            Editor.MainPane.ChangeActivePaneCommand.Execute("CutOuts");
        }

        private void RadioButtonEditorChecked(object sender, RoutedEventArgs e) {
            if (!CloseOpenedEditorPane(RadioButtonEditor)) { return; }
            // Same as the cut-out handler, except that it clears IsCutOut and shows the
            // Adjustments pane.
            EditorRadioButtonClicked();
            IsCutOut = false;
            Editor.MainPane.ChangeActivePaneCommand.Execute("Adjustments");
        }

        private void RadioButtonAldeTroChecked(object sender, RoutedEventArgs e) {
            if (!CloseOpenedEditorPane(RadioButtonAldeTro)) { return; }
            // Switches to the create module; the change callback shows its placeholder and checks
            // its button.
            ActiveModule = ActiveModule.Create;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Writes the edited photo back to the command-line file, resets the item, then minimizes.
        /// Nothing is saved when the item is no longer in the tray, and nothing happens at all if a
        /// toolbox or pane refuses to cancel. While the document is marked dirty, save, reset and
        /// minimize wait for the next IsDocumentDirtyChanged, handled once.
        /// </summary>
        public void SaveAndReturnToProjectStudio() {
            var currentProjectItem = ProjectStudioProjectItem;
            if ((currentProjectItem != null) && ProjectItemCollection.Current.Contains(currentProjectItem)) {
                if (!ToolboxControl.CancelCurrentToolbox(true) || !DecoratorPane.CancelCurrentPane(true)) { return; }
                if (EditorContext.Current.RenderingInfo.IsDocumentDirty) {
                    EventHandler handler = null;
                    handler = delegate {
                        EditorContext.Current.RenderingInfo.IsDocumentDirtyChanged -= handler;
                        ProjectStudioProjectItem.SaveFullBitmapSource(ProjectStudioCommandLineFilename);
                        ProjectStudioProjectItem.Reset(true);
                        WindowState = WindowState.Minimized;
                    };
                    EditorContext.Current.RenderingInfo.IsDocumentDirtyChanged += handler;
                    return;
                }

                ProjectStudioProjectItem.SaveFullBitmapSource(ProjectStudioCommandLineFilename);
                ProjectStudioProjectItem.Reset(true);
            }

            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// An empty tray deletes the project file; File.Delete does not fail when it is already
        /// absent. Otherwise the tray is saved, keeping unsaved state only when no tray client is
        /// connected. IO and access errors are ignored.
        /// </summary>
        private static void SaveProjectPane() {
            var projectPane = ProjectPane.Current;
            if (projectPane == null) { return; }
            try {
                if (projectPane.ProjectItemCollection.Count == 0) { File.Delete(AppEnvironment.ProjectFileName); }
                else {
#pragma warning disable 0612
                    var keepUnsavedState = !TrayService.HasClientConnected;
                    projectPane.ProjectItemCollection.Save(AppEnvironment.ProjectFileName, keepUnsavedState);
                }
            }
            catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private void SwitchWindowState() { WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized; }

        /// <summary>
        /// Window-message hook. A copy-data message carries a command line whose string is run
        /// through EditCommandLinePhoto like startup arguments, but without a separate path, so the
        /// path after -file must hold no spaces. handled stays false and zero is returned.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            PeProcessCopyDataStruct data;
            const int PeProcessMessage = 74; // corresponds to WM_COPYDATA
            switch (msg) {
                case PeProcessMessage:
                data = (PeProcessCopyDataStruct)Marshal.PtrToStructure(lParam, typeof(PeProcessCopyDataStruct));
                EditCommandLinePhoto(data.LpData);

                    break;

            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The HWND exists only from SourceInitialized on, so the message hook is added here and
        /// not in the constructor.
        /// </summary>
        private void WinSourceInitialized(object sender, EventArgs e) {
            var win = sender as Window;
            if (win == null) { return; }
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(win).Handle;
            System.Windows.Interop.HwndSource source = System.Windows.Interop.HwndSource.FromHwnd(hwnd);
            if (source != null) { source.AddHook(WindowProc); }
        }

        /// <summary>
        ///     Writes the exception to log.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void WriteExceptionToLog(Exception exception) {
            // Appends one entry per call to a log file under local application data: OpenOrCreate
            // plus a seek to the end keeps earlier entries, and FileShare.Read lets readers open
            // the file meanwhile. Nothing is written when a debugger is attached, and any failure
            // is swallowed, so logging never throws.
            try {
                if (exception == null || Debugger.IsAttached) { return; }
                string path = AppEnvironment.CurrentLocalApplicationDataPath;
                string filename = Path.Combine(path, "altinus.lf");
                Directory.CreateDirectory(path);
                using (var fs = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read)) {
                    fs.Seek(0, SeekOrigin.End);
                    using (var writer = new StreamWriter(fs)) {
                        using (var iw = new IndentedTextWriter(writer)) {
                            iw.WriteLine("------------------------------------------------------------------");
                            var app = System.Windows.Application.Current as App;
                            if (app != null) { iw.WriteLine("Product : " + app.ApplicationLongName); }

                            iw.WriteLine("Version : " + GetProductVersion());
                            iw.WriteLine("Editor Max Size : " + GetEditorMaxSize());
                            // A fixed pattern and culture give the same timestamp text on every
                            // machine.
                            iw.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fffffff",
                                                               new CultureInfo("en-Us")));
                            // Walks the InnerException chain, indenting each deeper exception one
                            // more level: the outer one at level 0, its inner one at 1.
                            while (exception != null) {
                                iw.WriteLine(exception.GetType().FullName);
                                iw.WriteLine(exception.Message);
                                iw.WriteLine(exception.StackTrace);
                                iw.WriteLine();
                                exception = exception.InnerException;
                                iw.Indent++;
                            }
                        }
                    }
                }
            } catch {
            }
        }

        #endregion

        #region Private Methods and Callbacks

        /// <summary>
        /// Shows exactly one module host and hides the others with Hidden, so they keep their
        /// layout. It then syncs the four radio buttons, with IsCutOut choosing between Editor and
        /// CutOut, and EditorWindows' flag, before raising ActiveModuleChanged.
        /// </summary>
        private static void HandleActiveModuleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var presenter = (MainWindow)d;
            var module = presenter.ActiveModule;
            switch (module) {
                case ActiveModule.Browser:
                    presenter.Editor.Visibility = Visibility.Hidden;
                    presenter.AldeTroPlaceHolder.Visibility = Visibility.Hidden;
                    presenter.BrowsePlaceHolder.Visibility = Visibility.Visible;

                    break;

                case ActiveModule.Editor:
                    presenter.BrowsePlaceHolder.Visibility = Visibility.Hidden;
                    presenter.AldeTroPlaceHolder.Visibility = Visibility.Hidden;
                    presenter.Editor.Visibility = Visibility.Visible;

                    break;

                case ActiveModule.Create:
                    presenter.AldeTroPlaceHolder.Visibility = Visibility.Visible;
                    presenter.BrowsePlaceHolder.Visibility = Visibility.Hidden;
                    presenter.Editor.Visibility = Visibility.Hidden;

                    break;

            }

            presenter.RadioButtonBrowse.IsChecked = module == ActiveModule.Browser;
            presenter.RadioButtonEditor.IsChecked = module == ActiveModule.Editor && !presenter.IsCutOut;
            presenter.RadioButtonCutOut.IsChecked = module == ActiveModule.Editor && presenter.IsCutOut;
            presenter.RadioButtonAldeTro.IsChecked = module == ActiveModule.Create;
            EditorWindows.Current.IsEditorVisible = module == ActiveModule.Editor;
            if (presenter.ActiveModuleChanged != null) { presenter.ActiveModuleChanged(presenter, EventArgs.Empty); }
        }

        /// <summary>
        /// Keeps the shared command attached to a single window: the old instance is detached and
        /// the new one gets this window.
        /// </summary>
        private static void HandleChangeActiveModuleCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var presenter = (MainWindow)d;
            var oldValue = (ChangeActiveModuleCommand)e.OldValue;
            var newValue = (ChangeActiveModuleCommand)e.NewValue;
            if (oldValue != null) { oldValue.MainWindow = null; }

            if (newValue != null) { newValue.MainWindow = presenter; }
        }

        /// <summary>
        /// Re-syncs the Editor and CutOut buttons when IsCutOut flips; both stay unchecked outside
        /// the Editor module.
        /// </summary>
        private static void HandleIsCutOutChanged(DependencyObject o, DependencyPropertyChangedEventArgs e) {
            var presenter = (MainWindow)o;
            var isTrue = presenter.ActiveModule == ActiveModule.Editor;
            presenter.RadioButtonEditor.IsChecked = isTrue && !presenter.IsCutOut;
            presenter.RadioButtonCutOut.IsChecked = isTrue && presenter.IsCutOut;
        }

        /// <summary>
        /// Expanded shows the saved height, and collapsed uses NaN; a saved height of 0 also
        /// becomes NaN. The tray row keeps at least 90 units while expanded, and the state is saved
        /// on each change. Before the settings service resolves, the change is ignored entirely,
        /// MinHeight included.
        /// </summary>
        private static void HandleIsProjectPaneExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var presenter = (MainWindow)d;
            bool value = (bool)e.NewValue;
            if (presenter.ShellSettingsService == null) { return; }
            if (presenter.ShellSettingsService.Settings.MediaTrayHeight != null) {
                presenter.MediaTrayHeight = value ? (double)presenter.ShellSettingsService.Settings.MediaTrayHeight.Value : double.NaN;
                if (presenter.MediaTrayHeight == 0) { presenter.MediaTrayHeight = double.NaN; }
            }

            presenter.TrayRow.MinHeight = value ? 90 : 0;
            presenter.ShellSettingsService.Settings.IsMediaTrayExpanded = value;
            presenter.ShellSettingsService.Save();
        }

        /// <summary>
        /// Swaps services: the old one's sources are stopped and its event unhooked. The new one is
        /// hooked, started only when the browser is enabled, and always triggers the project tray
        /// load.
        /// </summary>
        private static void HandleMediaSourcesServiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (e.OldValue == e.NewValue) { return; }

            var presenter = (MainWindow)d;
            var oldValue = (MediaSourcesService)e.OldValue;
            var newValue = (MediaSourcesService)e.NewValue;
            if (oldValue != null) {
                oldValue.StopSources(true);
                oldValue.ElementInstanceChanged -= presenter.HandleMediaSourcesServiceMediaChanged;
            }

            if (newValue == null) { return; }

            newValue.ElementInstanceChanged += presenter.HandleMediaSourcesServiceMediaChanged;
            if (AppFeatures.Current.IsBrowseVisible) { newValue.StartSources(); }

            InitializeProjectPane();
        }

        /// <summary>
        /// Shows the last changed media as "filename [ source ]", for example "a.jpg [ Pictures ]";
        /// the reused builder is cleared after each message.
        /// </summary>
        private void HandleMediaSourcesServiceMediaChanged(ElementInstanceChangedArgs e) {
            string filename = e.ElementInstance.Filename;
            string name = e.ElementInstance.MediaSource.Source.Name;
            _notificationSb.AppendFormat("{0} [ {1} ]", filename, name);
            ProcessingInfo = _notificationSb.ToString();
            _notificationSb.Length = 0;
        }

        private static void HandleMediaTrayHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
#pragma warning disable 0612
            // Debounce: each height change restarts the one-second timer, so a burst of changes
            // over three seconds yields one save a second after the last. Changes made before
            // Loaded creates the timer are ignored.
            var presenter = (MainWindow)d;
            if (presenter._timer == null) { return; }
            presenter._timer.Stop();
            presenter._timer.Start();
        }

        #endregion

        #region Constants and Fields

        /// <summary>
        /// Set only by CloseApplicationWithoutSave and never cleared, since the window then closes.
        /// </summary>
        private bool _closeWithoutSave;
        /// <summary>
        /// Latches once the raw-decoder dialog has been queued to show.
        /// </summary>
        private bool _isUnsupportedDetected;

        /// <summary>
        /// Cached save pane; null whenever none is open.
        /// </summary>
        private MultiDocumentSavePane _multiSavePane;
        /// <summary>
        /// Scratch builder for ProcessingInfo text, created in the constructor and emptied after
        /// each use.
        /// </summary>
        private readonly StringBuilder _notificationSb;
        /// <summary>
        /// Debounce timer for saving the tray height; null until Loaded.
        /// </summary>
        private DispatcherTimer _timer;

        #endregion
    }
}
