using System;
using System.Windows.Input;

namespace Telranix.MediaExpert.Editor.Commands
{
	/// <summary>
	/// Takes an executable delegate allowing you to not have to implement a new command for
	/// just wiring a command on a button.
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		#region Fields

		private readonly Predicate<T> _canExecute;
		private readonly Action<T> _execute;
		/// <summary>
		/// An extra switch ANDed with the predicate. It starts true.
		/// </summary>
		private bool _isExecutable;
		#endregion Fields

		#region Initialization

		public RelayCommand()
		{
			_isExecutable = true;
		}

		public RelayCommand(Action<T> execute)
			: this()
		{
			if (execute == null)
				throw new ArgumentNullException("execute");

			_execute = execute;
		}

		public RelayCommand(Action<T> execute, Predicate<T> canExecute)
			: this(execute)
		{
			_canExecute = canExecute;
		}

		#endregion Initialization

		#region ICommand Members

		[System.Diagnostics.DebuggerStepThrough]
		public bool CanExecute(object parameter)
		{
			if (_canExecute != null)
				return _canExecute(parameter == null ? default(T) : (T)parameter) && _isExecutable;

			return _isExecutable;
		}

		public event EventHandler CanExecuteChanged
		{
			add
			{
				// Handlers are forwarded to CommandManager.RequerySuggested, which holds them
				// weakly, so subscribers must keep their own reference.
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				CommandManager.RequerySuggested -= value;
			}
		}

		public void Execute(object parameter)
		{
			// A command built without a delegate does nothing when executed.
			if (_execute != null)
				_execute((T)parameter);
		}

		public bool IsExecutable
		{
			get
			{
				// Reads through CanExecute with a null parameter, so the predicate is also
				// evaluated with null.
				return CanExecute(null);
			}
			set
			{
				if (_isExecutable == value)
					return;
				_isExecutable = value;
				// A change triggers a global requery, so bound controls update their enabled
				// state.
				CommandManager.InvalidateRequerySuggested();
			}
		}

		#endregion ICommand Members
	}

	/// <summary>
	/// This RelayCommand is only mean to simplify XAML binding in XAML file. No C# implementation should
	/// be made using this class, use the Generic class directly.
	/// </summary>
	public sealed class RelayCommand : RelayCommand<object>
	{
		#region Initialization

		public RelayCommand()
			: base()
		{
		}
		public RelayCommand(Action<object> execute)
			: base(execute)
		{
		}

		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
			: base(execute, canExecute)
		{
		}

		#endregion Initialization
	}
}
