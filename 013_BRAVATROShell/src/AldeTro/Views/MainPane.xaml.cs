/*
 * Hosts the editor's main pane as a WPF user control and routes its commands. The constructor
 * takes the view model and the file, command and document services from the service locator, then
 * registers class-level command handlers. Scene, edit and zoom commands go by their Name to the
 * command service through OnSceneCommand and OnSceneQueryCommand. The new, open, template, save,
 * save-as and print commands go to OnCommand and OnQueryCommand. Those handlers call Open or Save
 * on the view model or switch its active pane, and the view model also gets the pane's visibility
 * whenever it changes.
 */
using System.Windows;
using System.Windows.Controls;

using Telranix.Core;
using Telranix.Controls;
using Telranix.Tools;
using Telranix.Documents;
using Telranix.Documents.Commands;

using BRAVATRO.Shell.Properties;
using BRAVATRO.Shell.AldeTro.ViewModels;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Browser.Caching;

using ApplicationCommands = System.Windows.Input.ApplicationCommands;
using ExecutedRoutedEventArgs = System.Windows.Input.ExecutedRoutedEventArgs;
using CanExecuteRoutedEventArgs = System.Windows.Input.CanExecuteRoutedEventArgs;
using ExecutedRoutedEventHandler = System.Windows.Input.ExecutedRoutedEventHandler;
using RoutedUICommand = System.Windows.Input.RoutedUICommand;
using CommandHelpers = System.Windows.Input.CommandHelpers;
using Telranix.AldeTro.DesignSurface.Commands;
using CanExecuteRoutedEventHandler = System.Windows.Input.CanExecuteRoutedEventHandler;
using CommonServiceLocator;

namespace BRAVATRO.Shell.AldeTro.Views
{
    /// <summary>
    /// Interaction logic for MainPane.xaml
    /// </summary>
    public partial class MainPane : UserControl
    {
        private readonly JobService _jobService;
        /// <summary>
        /// The NewDocumentDialog instances that OnCommand creates for both the new-document and the
        /// template commands are given this file manager.
        /// </summary>
        FileManager _fileManager;
        private ICommandService _commandService;
        /// <summary>
        /// Read only for the active document: its Path is used when saving, and its IsDirty state
        /// decides whether Save is enabled.
        /// </summary>
        private IDocumentService _documentService;

        public MainPane()
        {
            _jobService = JobService.Current;

            InitializeComponent();
            // The DataContext is assigned here, before the handlers below are attached. Every
            // handler in this class casts it straight to MainPaneViewModel, so replacing it with
            // another type would make those casts throw.
            DataContext = ServiceLocator.Current.GetInstance<MainPaneViewModel>();

            _fileManager = ServiceLocator.Current.GetInstance<FileManager>();
            _commandService = ServiceLocator.Current.GetInstance<ICommandService>();
            _documentService = ServiceLocator.Current.GetInstance<IDocumentService>();

            // Sets this pane as the root visual for DragAndDropManager.
            DragAndDropManager.SetRootVisual(this);

            // Passes the pane's visibility on to the view model.
            IsVisibleChanged += MainPane_IsVisibleChanged;

            // The registrations are made against the MainPane type rather than against this
            // instance, so they apply to any MainPane that receives the routed commands.
            InitializeCommands();
        }

        void MainPane_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((MainPaneViewModel)DataContext).IsViewVisible = IsVisible;
        }

        /// <summary>
        /// Handles the file-level commands in one if/else chain that compares the command object by
        /// reference. A command that matches no branch does nothing.
        /// </summary>
        static void OnCommand(object target, ExecutedRoutedEventArgs args)
        {
            // The handlers are registered for the MainPane type, so the target is the pane that
            // received the routed command, and its instance fields can be read through it.
            var pane = target as MainPane;
            var name = ((RoutedUICommand)args.Command).Name;

            if ((args.Command == AldeTroCommands.OpenTemplate))
            {
                bool conn = InternetHelper.IsConnectedToInternet(new System.Uri(Telranix.Core.Properties.Settings.Default.ContentUrl).Host, 3000);

                if (conn)
                {
                    var dlg = new NewDocumentDialog(pane._fileManager, false);

                    // The view model opens the chosen template only when the dialog raises
                    // Choosed. It gets the dialog's StreamSource and a null second argument,
                    // unlike the new-document path, which passes FileName and true.
                    dlg.Choosed += delegate
                    {
                        ((MainPaneViewModel)pane.DataContext).Open(dlg.StreamSource, null);
                    };
                    ModalDialog.ShowModal(dlg);
                }
                else
                {
                    var ret = MessageDialog.Show(BRAVATRO.Shell.Properties.Resources.PP_Connection_Disconnected,
                         Application.Current.MainWindow.Title,
                         MessageBoxButton.OKCancel);

                    // Choosing OK calls OnCommand again with the same arguments, which repeats the
                    // connection check. The user can therefore keep retrying until the host is
                    // reached or Cancel ends the chain. Each retry adds a nested call.
                    if (ret == MessageBoxResult.OK)
                        OnCommand(target, args);
                }
            }
            else if (args.Command == ApplicationCommands.New || args.Command == AldeTroCommands.NewDocument)
            {
                // The second constructor argument is true here and false in the template branch.
                // Both ApplicationCommands.New and AldeTroCommands.NewDocument lead to this same
                // dialog.
                var dlg = new NewDocumentDialog(pane._fileManager, true);

                dlg.Choosed += delegate
                {
                    ((MainPaneViewModel)pane.DataContext).Open(dlg.FileName, true);
                };

                ModalDialog.ShowModal(dlg);
            }
            else if (args.Command == ApplicationCommands.Open)
            {
                ((MainPaneViewModel)pane.DataContext).Open(null, false);
            }
            else if (args.Command == ApplicationCommands.Save)
            {
                // Save passes the active document's path, or null when there is no active
                // document. SaveAs below always passes null.
                var doc = pane._documentService.ActiveDocument;
                ((MainPaneViewModel)pane.DataContext).Save(doc == null ? null : doc.Path, false);
            }
            else if (args.Command == ApplicationCommands.SaveAs)
            {
                ((MainPaneViewModel)pane.DataContext).Save(null, false);
            }
            else if (args.Command == ApplicationCommands.Print)
            {
                ((MainPaneViewModel)pane.DataContext).CurrentActivePane = ActivePane.Print;
            }
        }

        /// <summary>
        /// Decides whether the file-level commands are enabled. Save is the only one that depends
        /// on state. Commands that match no branch leave CanExecute unchanged.
        /// </summary>
        static void OnQueryCommand(object target, CanExecuteRoutedEventArgs args)
        {
            var pane = target as MainPane;
            var name = ((RoutedUICommand)args.Command).Name;

            if ((args.Command == AldeTroCommands.OpenTemplate))
            {
                args.CanExecute = true;
            }
            else if (args.Command == ApplicationCommands.New || args.Command == AldeTroCommands.NewDocument)
            {
                args.CanExecute = true;
            }
            else if (args.Command == ApplicationCommands.Open)
            {
                args.CanExecute = true;
            }
            else if (args.Command == ApplicationCommands.Save)
            {
                var doc = pane._documentService.ActiveDocument;
                // For example, an open document with no edits, or no open document at all,
                // disables Save, while SaveAs stays enabled in both cases.
                args.CanExecute = doc != null && doc.IsDirty;
            }
            else if (args.Command == ApplicationCommands.SaveAs)
            {
                args.CanExecute = true;
            }
            else if (args.Command == ApplicationCommands.Print)
            {
                args.CanExecute = true;
            }
        }

        /// <summary>
        /// Forwards any registered scene, edit or zoom command to the command service by its
        /// RoutedUICommand Name. The service's ICommandTarget implementation has to recognise that
        /// name.
        /// </summary>
        static void OnSceneCommand(object target, ExecutedRoutedEventArgs args)
        {
            var pane = target as MainPane;
            var commandName = ((RoutedUICommand)args.Command).Name;
            ((ICommandTarget)pane._commandService).Execute(commandName);
        }

        static void OnSceneQueryCommand(object target, CanExecuteRoutedEventArgs args)
        {
            var pane = target as MainPane;
            var commandName = ((RoutedUICommand)args.Command).Name;
            // The Name is also used to decide whether the command is enabled, so the service
            // controls availability for every command in the first group.
            args.CanExecute = ((ICommandTarget)pane._commandService).CanExecute(commandName);
        }

        /// <summary>
        /// Registers two groups of class handlers, and each group shares one executed/can-execute
        /// handler pair. The first pair forwards by name to the command service, and the pair set
        /// before the second group handles the file commands locally.
        /// </summary>
        static void InitializeCommands()
        {
            var pc = new ExecutedRoutedEventHandler(OnSceneCommand);
            var qc = new CanExecuteRoutedEventHandler(OnSceneQueryCommand);

            // Scene Commands
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.SelectNone, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.SelectPrevious, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.SelectNext, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.SelectInvert, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.BringToFront, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.BringForward, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.SendBackward, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.SendToBack, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.AlignLeft, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.AlignTop, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.AlignRight, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.AlignBottom, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.AlignCenter, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.AlignMiddle, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.Group, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.Ungroup, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.MakeCompoundPath, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.ReleaseCompoundPath, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.ConvertToPath, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.AddPhotoCredits, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.MatchHeight, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.MatchWidth, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.MatchSize, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.Duplicate, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneCommands.Print, pc, qc);
            // The standard select, undo, redo and clipboard commands are also routed through the
            // command service, so their availability comes from that service and not from any
            // default behaviour.
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.SelectAll, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.Undo, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.Redo, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.Copy, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.Cut, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.Paste, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.Delete, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneViewCommands.ZoomIn, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneViewCommands.ZoomOut, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneViewCommands.ActualSize, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneViewCommands.Fit, pc, qc);
            // ZoomFactor goes through the same name-based forwarding as the other zoom commands.
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), SceneViewCommands.ZoomFactor, pc, qc);

            // New/Open/Save/Saveas and Print
            pc = new ExecutedRoutedEventHandler(OnCommand);
            qc = new CanExecuteRoutedEventHandler(OnQueryCommand);

            // From here on, pc and qc point at OnCommand and OnQueryCommand, so every registration
            // below is handled in this class instead of being forwarded.
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), AldeTroCommands.OpenTemplate, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), AldeTroCommands.NewDocument, pc, qc);
            // This is ApplicationCommands.Print, which switches the view model's active pane to
            // Print. SceneCommands.Print, registered in the first group, is a separate command
            // that the command service handles by name.
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.Print, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.New, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.Open, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.Save, pc, qc);
            CommandHelpers.RegisterCommandHandler(typeof(MainPane), ApplicationCommands.SaveAs, pc, qc);
        }
    }
}
