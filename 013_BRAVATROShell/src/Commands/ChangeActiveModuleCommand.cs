using System;
using System.Windows.Input;

namespace BRAVATRO.Shell.Commands
{
    /// <summary>Shows the module given as parameter (an <see cref="ActiveModule"/> or its name) in the main window
    /// that holds this command; the main window sets itself here when it takes the command from the resources.</summary>
    public class ChangeActiveModuleCommand : ICommand
    {
        private MainWindow _mainWindow;

        public MainWindow MainWindow
        {
            get { return _mainWindow; }
            set
            {
                _mainWindow = value;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) { return _mainWindow != null; }

        public void Execute(object parameter)
        {
            if (_mainWindow == null || parameter == null) { return; }
            _mainWindow.ActiveModule = parameter is ActiveModule
                                           ? (ActiveModule)parameter
                                           : (ActiveModule)Enum.Parse(typeof(ActiveModule), parameter.ToString(), true);
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
