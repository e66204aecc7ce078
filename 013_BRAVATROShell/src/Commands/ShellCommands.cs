using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using BRAVATRO.Shell.Browser;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Commands;

namespace BRAVATRO.Shell.Commands
{
    /// <summary>The base of the shell's own commands: always executable, requeried with the command manager.</summary>
    public abstract class ShellCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public virtual bool CanExecute(object parameter) { return true; }

        public abstract void Execute(object parameter);
    }

    /// <summary>Opens the help file that ships beside the program (F1).</summary>
    public class ShowHelpCommand : ShellCommand
    {
        public string HelpFilename { get; set; }

        public override void Execute(object parameter)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelpFilename ?? "BRAVATRO.chm");
            if (File.Exists(path)) { Process.Start(path); }
        }
    }

    /// <summary>Reads the newest version number from <see cref="UpdateUrl"/> (a text file) and tells when it is newer
    /// than this program. With true as parameter (at start) nothing is said unless there is an update.</summary>
    public class CheckForUpdatesCommand : ShellCommand
    {
        public string UpdateUrl { get; set; }

        public override bool CanExecute(object parameter) { return !string.IsNullOrEmpty(UpdateUrl); }

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter)) { return; }
            bool isQuiet = parameter is bool && (bool)parameter;
            var client = new WebClient();
            client.DownloadStringCompleted += (s, e) => {
                client.Dispose();
                Version latest = null;
                if (e.Error != null || e.Cancelled || !Version.TryParse((e.Result ?? "").Trim(), out latest)) { latest = null; }
                bool isNewer = latest != null && latest > Assembly.GetExecutingAssembly().GetName().Version;
                if (isQuiet && !isNewer) { return; }
                MessageDialog.Show(isNewer ? string.Format(Properties.Resources.UpdateAvailable, latest) : Properties.Resources.NoUpdateAvailable,
                                   Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            };
            client.DownloadStringAsync(new Uri(UpdateUrl));
        }
    }

    /// <summary>Edits the tray item after (or, with <see cref="IsPrevious"/>, before) the one being edited (Ctrl+Tab).</summary>
    public class EditNextProjectItemCommand : ShellCommand
    {
        protected virtual bool IsPrevious { get { return false; } }

        public override bool CanExecute(object parameter) { return ProjectItemCollection.Current.Count > 1; }

        public override void Execute(object parameter)
        {
            var items = ProjectItemCollection.Current;
            if (items.Count == 0) { return; }
            var current = items.GetProjectItemByDocument(EditorContext.Current.Document);
            int index = current == null ? -1 : items.IndexOf(current);
            index = IsPrevious ? (index <= 0 ? items.Count - 1 : index - 1) : (index + 1) % items.Count;
            var edit = Application.Current.FindResource("EditProjectItemCommand") as ICommand;
            if (edit != null) { edit.Execute(items[index]); }
        }
    }

    public class EditPreviousProjectItemCommand : EditNextProjectItemCommand
    {
        protected override bool IsPrevious { get { return true; } }
    }

    /// <summary>Unselects every element of the edited document (Ctrl+D, Escape).</summary>
    public class ClearSelectionsCommand : EditorContextCommand
    {
        protected override void OnExecute(object parameter)
        {
            var designer = EditorContext.Designer;
            if (designer != null) { designer.UnselectAll(); }
        }
    }

    /// <summary>Zooms the edited document to fit the artboard (Ctrl+0).</summary>
    public class AutoFitToSelectionCommand : EditorContextCommand
    {
        protected override void OnExecute(object parameter) { EditorContext.IsScaleToFit = true; }
    }
}
