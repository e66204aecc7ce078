/*
 * Hosts the serial number control in a modal window and turns its Quit, Try and Activate actions
 * into a dialog result. The constructor stores the app settings in plain properties, creates
 * RelayCommands bound to private handlers, and then makes the window its own DataContext so
 * bindings read those values. After the window closes, the caller reads DialogResult together with
 * IsTrial to learn which choice was made.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Runtime.InteropServices;

using SnapImport;

namespace Telranix.Tools
{
    /// <summary>
    /// Interaction logic for SerializationDialog.xaml
    /// </summary>
    public partial class SerializationDialog : Window
    {
        /// <summary>
        /// A separate property from SerializationControl's HasRadioButtons; this code never sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty HasRadioButtonsProperty =
            DependencyProperty.Register("HasRadioButtons",
                                        typeof(bool),
                                        typeof(SerializationDialog),
                                        new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty SerializationControlStyleProperty =
            DependencyProperty.Register("SerializationControlStyle",
                                        typeof(Style),
                                        typeof(SerializationDialog),
                                        new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The values are assigned before DataContext, so they are already in place when bindings
        /// first resolve against the window.
        /// </summary>
        public SerializationDialog(string appName,
                                   Guid guid,
                                   string keyName,
                                   string buyUrl,
                                   string continueUrl,
                                   string helpUrl)
        {
            InitializeComponent();

            AppName = appName;
            Guid = guid;
            KeyName = keyName;
            BuyUrl = buyUrl;
            ContinueUrl = continueUrl;
            HelpUrl = helpUrl;

            QuitCommand = new RelayCommand(OnQuit);
            TryCommand = new RelayCommand(OnTry);
            ActivateCommand = new RelayCommand(OnActivate);

            // The plain auto-properties raise no change notification here, so values changed after
            // this point won't reach existing bindings.
            DataContext = this;
        }

        public string AppName { get; set; }
        public Guid Guid { get; set; }
        public string ContinueUrl { get; set; }
        public string KeyName { get; set; }
        public string BuyUrl { get; set; }
        public string HelpUrl { get; set; }

        /// <summary>
        /// Returns an ICommand that will indicate the caller to shutdown the app.
        /// </summary>
        public RelayCommand QuitCommand { get; private set; }

        public RelayCommand TryCommand { get; private set; }

        public RelayCommand ActivateCommand { get; private set; }

        public bool HasRadioButtons
        {
            get { return (bool)GetValue(HasRadioButtonsProperty); }
            set { SetValue(HasRadioButtonsProperty, value); }
        }

        #region Command Handlers

        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog; false means the user quit.
        /// </summary>
        private void OnQuit(object parameter)
        {
            DialogResult = false;
        }

        /// <summary>
        /// IsTrial is set before DialogResult, which closes the window, so the caller sees it right
        /// away.
        /// </summary>
        private void OnTry(object parameter)
        {
            IsTrial = true;
            DialogResult = true;
        }

        private void OnActivate(object parameter)
        {
            IsTrial = false;
            DialogResult = true;
        }

        /// <summary>
        /// Meaningful only when DialogResult is true: true after Try, false after Activate.
        /// </summary>
        public bool IsTrial { get; set; }

        #endregion

        public Style SerializationControlStyle
        {
            get { return (Style)GetValue(SerializationControlStyleProperty); }
            set { SetValue(SerializationControlStyleProperty, value); }
        }

        /// <summary>
        /// An ICommand that wraps a delegate. With no predicate, CanExecute always returns true. A
        /// null execute delegate throws ArgumentNullException.
        /// </summary>
        public class RelayCommand : ICommand
        {
            readonly Action<object> _execute;
            readonly Predicate<object> _canExecute;

            public RelayCommand(Action<object> execute)
                : this(execute, null)
            {
            }

            public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            {
                if (execute == null)
                    throw new ArgumentNullException("execute");

                _execute = execute;
                _canExecute = canExecute;
            }

            [System.Diagnostics.DebuggerStepThrough]
            public bool CanExecute(object parameter)
            {
                return _canExecute == null || _canExecute(parameter);
            }

            /// <summary>
            /// Subscribers are attached to CommandManager.RequerySuggested, so WPF asks CanExecute
            /// again whenever it suggests a requery.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add     { CommandManager.RequerySuggested += value; }
                remove  { CommandManager.RequerySuggested -= value; }
            }

            public void Execute(object parameter)
            {
                _execute(parameter);
            }
        }
    }
}
