/*
 * Shows a modal WPF window offering quit, try or activate, and returns the choice through
 * DialogResult, with IsTrial telling a trial apart from activation. The window is its own data
 * context, exposing the constructor arguments as plain properties and the three actions as
 * RelayCommand instances for the XAML to bind. Quit asks for confirmation first, so the dialog
 * stays open when the user answers No. A shorter constructor forwards to the full one, with fixed
 * values for the extra arguments.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Telranix.Tools
{
	/// <summary>
	/// Interaction logic for SerializationDialog.xaml
	/// </summary>
	public partial class SerializationDialog : Window
	{
		/// <summary>
		/// Neither constructor sets these, so they remain false and null unless assigned after
		/// construction.
		/// </summary>
		public static readonly DependencyProperty HasRadioButtonsProperty = DependencyProperty.Register("HasRadioButtons", typeof(bool), typeof(SerializationDialog), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty SerializationControlStyleProperty = DependencyProperty.Register("SerializationControlStyle", typeof(Style), typeof(SerializationDialog), new FrameworkPropertyMetadata(null));

		public SerializationDialog(string appName, Guid guid, string keyName, string buyUrl, string continueUrl, string helpUrl, string featureLimitedMessage,
									string promoUrl, bool canTry)
		{
			this.InitializeComponent();
			this.AppName = appName;
			this.Guid = guid;
			this.KeyName = keyName;
			this.BuyUrl = buyUrl;
			this.PromoUrl = promoUrl;
			this.CanTry = canTry;
			this.ContinueUrl = continueUrl;
			this.HelpUrl = helpUrl;
			this.FeatureLimitedMessage = featureLimitedMessage;
			this.QuitCommand = new RelayCommand(OnQuit);
			this.TryCommand = new RelayCommand(OnTry);
			this.ActivateCommand = new RelayCommand(OnActivate);

			// Assigned after every property is filled so that the first bindings see the final
			// values; the plain properties raise no change notification, so later changes are not
			// reflected in the UI.
			this.DataContext = this;
		}
		/// <summary>
		/// A dialog with no promotion link and no feature-limited text, whose Try stays offered.
		/// </summary>
		public SerializationDialog(string appName, Guid guid, string keyName, string buyUrl, string continueUrl, string helpUrl)
			: this(appName, guid, keyName, buyUrl, continueUrl, helpUrl, null, null, true)
		{
		}
		/// <summary>
		/// No constructor sets this, so it reads 0 until a caller assigns it.
		/// </summary>
		public int DaysLeft { get; set; }
		public string AppName { get; set; }
		public Guid Guid { get; set; }
		public string ContinueUrl { get; set; }
		public string KeyName { get; set; }
		public string PromoUrl { get; set; }
		/// <summary>
		/// Only stored for binding: TryCommand has no predicate, so its CanExecute returns true
		/// whatever this holds.
		/// </summary>
		public bool CanTry { get; set; }
		public string BuyUrl { get; set; }
		public string HelpUrl { get; set; }
		public string FeatureLimitedMessage { get; set; }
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
			// The message box takes AppName as its caption; answering No leaves DialogResult unset
			// and the window open.
			if (System.Windows.MessageBox.Show(StringTable.ConfirmQuit, this.AppName, System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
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
		/// Only Try and Activate write this, so after Quit it keeps its earlier value; read it only
		/// when DialogResult is true.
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
				// A null action is rejected here, so Execute can call it without a check.
				if (execute == null)
					throw new ArgumentNullException("execute");

				_execute = execute;
				_canExecute = canExecute;
			}
			[System.Diagnostics.DebuggerStepThrough]
			public bool CanExecute(object parameter)
			{
				return _canExecute == null ? true : _canExecute(parameter);
			}
			public event EventHandler CanExecuteChanged
			{
				// Handlers attach to CommandManager.RequerySuggested, so WPF decides when to
				// re-query CanExecute.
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
