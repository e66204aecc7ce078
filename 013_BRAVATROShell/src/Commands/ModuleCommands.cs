using System;
using System.Linq;
using System.Windows;
using BRAVATRO.Shell.Browser;
using BRAVATRO.Shell.Editor.FileOperations;
using Telranix.MediaExpert.Browser;

namespace BRAVATRO.Shell.Commands
{
    /// <summary>Opens the media sources settings over the main window, on the given source if any.</summary>
    public class ShowMediaSourcesSettingsDialogCommand : ShellCommand
    {
        public override void Execute(object parameter)
        {
            var window = Application.Current.MainWindow as MainWindow;
            var dialog = new MediaSourcesSettings(parameter as Source, false, false);
            if (window != null)
            {
                window.IsMediaSourcesSettingsVisible = true;
                dialog.Closed += (s, e) => window.IsMediaSourcesSettingsVisible = false;
            }

            ModalDialog.ShowModal(dialog, true, true);
        }
    }

    /// <summary>Opens the editor's file operation of the type given as parameter (save, print, open...).</summary>
    public class EditorFileOperationCommand : ShellCommand
    {
        public override void Execute(object parameter)
        {
            var type = parameter as Type;
            var operation = FileOperationsService.Current.Operations.FirstOrDefault(o => o.GetType() == type);
            if (operation == null) { return; }
            operation.UpdateIsEnabled();
            operation.IsOpened = true;
            operation.Invoke();
        }
    }
}
