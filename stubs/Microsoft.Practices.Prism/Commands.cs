// Stand-in for the commands and view-model base of Microsoft.Practices.Prism (the Prism library): DelegateCommand,
// DelegateCommand<T> and NotificationObject.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
	/// <summary>A command that calls the given delegates; with no canExecute it can always run.</summary>
	public class DelegateCommand<T> : ICommand
	{
		private readonly Action<T> _executeMethod;
		private readonly Func<T, bool> _canExecuteMethod;

		public DelegateCommand(Action<T> executeMethod)
			: this(executeMethod, null)
		{
		}

		public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
		{
			if (executeMethod == null) throw new ArgumentNullException("executeMethod");
			_executeMethod = executeMethod;
			_canExecuteMethod = canExecuteMethod;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(T parameter)
		{
			return _canExecuteMethod == null || _canExecuteMethod(parameter);
		}

		public void Execute(T parameter)
		{
			_executeMethod(parameter);
		}

		public void RaiseCanExecuteChanged()
		{
			// Handlers are held by strong references and called at once on the raising thread,
			// unlike Prism's DelegateCommand, which holds CanExecuteChanged handlers through weak
			// references.
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}

		bool ICommand.CanExecute(object parameter)
		{
			return CanExecute((T)parameter);
		}

		void ICommand.Execute(object parameter)
		{
			Execute((T)parameter);
		}
	}

	public class DelegateCommand : DelegateCommand<object>
	{
		public DelegateCommand(Action executeMethod)
			: this(executeMethod, null)
		{
		}

		public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
			: base(o => executeMethod(), canExecuteMethod == null ? (Func<object, bool>)null : o => canExecuteMethod())
		{
			if (executeMethod == null) throw new ArgumentNullException("executeMethod");
		}

		public bool CanExecute()
		{
			return CanExecute(null);
		}

		public void Execute()
		{
			Execute(null);
		}
	}
}

namespace Microsoft.Practices.Prism.ViewModel
{
	public abstract class NotificationObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
