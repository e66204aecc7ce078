/*
 * Shows a modal WPF window that lets the user quit, try or activate, and reports the choice back
 * through DialogResult and IsTrial. The window is its own data context, so the XAML binds straight
 * to the constructor arguments held in plain properties and to three RelayCommand instances. Quit
 * yields false, while Try and Activate both yield true and differ only in IsTrial, so a caller
 * must check IsTrial after a true result. Quit closes at once here, with no confirmation.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Telranix.Tools
{
	/// <summary>
	/// Interaction logic for LegacySerializationDialog.xaml
	/// </summary>
	public partial class LegacySerializationDialog : Window
	{
		/// <summary>
		/// The constructor never sets either dependency property, so they stay at their metadata
		/// defaults, false and null, until assigned after construction.
		/// </summary>
		public static readonly DependencyProperty HasRadioButtonsProperty = DependencyProperty.Register("HasRadioButtons", typeof(bool), typeof(LegacySerializationDialog), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty SerializationControlStyleProperty = DependencyProperty.Register("SerializationControlStyle", typeof(Style), typeof(LegacySerializationDialog), new FrameworkPropertyMetadata(null));

		public LegacySerializationDialog(string appName, Guid guid, string keyName, string buyUrl, string continueUrl, string helpUrl, string featureLimitedMessage,
										bool showQuitButton)
		{
			this.InitializeComponent();
			this.ShowQuitButton = showQuitButton;
			this.AppName = appName;
			this.Guid = guid;
			this.KeyName = keyName;
			this.BuyUrl = buyUrl;
			this.ContinueUrl = continueUrl;
			this.HelpUrl = helpUrl;
			this.FeatureLimitedMessage = featureLimitedMessage;
			this.QuitCommand = new RelayCommand(OnQuit);
			this.TryCommand = new RelayCommand(OnTry);
			this.ActivateCommand = new RelayCommand(OnActivate);

			// Set last so that bindings first read properties that are already filled in; the
			// plain properties raise no change notification, so changing them afterwards does not
			// update the bound UI.
			this.DataContext = this;
		}
		public string AppName { get; set; }
		public Guid Guid { get; set; }
		public string ContinueUrl { get; set; }
		public string KeyName { get; set; }
		public string BuyUrl { get; set; }
		public string HelpUrl { get; set; }
		public string FeatureLimitedMessage { get; set; }
		public bool ShowQuitButton { get; set; }
		public RelayCommand QuitCommand { get; private set; }
		public RelayCommand TryCommand { get; private set; }
		public RelayCommand ActivateCommand { get; private set; }
		public bool HasRadioButtons
		{
			get { return (bool)this.GetValue(HasRadioButtonsProperty); }
			set { this.SetValue(HasRadioButtonsProperty, value); }
		}
		private void OnQuit(object parameter)
		{
			DialogResult = false; // Quit the application
		}
		private void OnTry(object parameter)
		{
			IsTrial = true;
			DialogResult = true; // Keep going, the user wants to try the software
		}
		private void OnActivate(object parameter)
		{
			IsTrial = false;
			// Keep going, this is the serial key that will allow activation
			DialogResult = true;
		}

		/// <summary>
		/// Only Try and Activate write this, and Quit leaves its prior value (false unless set), so
		/// it is meaningful only when DialogResult is true.
		/// </summary>
		public bool IsTrial { get; set; }
		public System.Windows.Style SerializationControlStyle
		{
			get { return (System.Windows.Style)this.GetValue(SerializationControlStyleProperty); }
			set { this.SetValue(SerializationControlStyleProperty, value); }
		}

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
				// All three commands use the one-argument constructor and so have no predicate,
				// which makes this always return true.
				return _canExecute == null ? true : _canExecute(parameter);
			}
			public event EventHandler CanExecuteChanged
			{
				// Handlers attach to CommandManager.RequerySuggested, so WPF decides when to
				// re-query CanExecute instead of the command raising the event itself.
				add { CommandManager.RequerySuggested += value; }
				remove { CommandManager.RequerySuggested -= value; }
			}
			public void Execute(object parameter)
			{
				_execute(parameter);
			}


		}
	}
}
