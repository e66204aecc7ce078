// Stand-in for the behaviors, triggers and trigger actions of System.Windows.Interactivity (the Blend behaviors
// library).
namespace System.Windows.Interactivity
{
	public abstract class Behavior : AttachedObject
	{
		internal Behavior(Type associatedType)
			: base(associatedType)
		{
		}
	}

	public abstract class Behavior<T> : Behavior where T : DependencyObject
	{
		protected Behavior()
			: base(typeof(T))
		{
		}

		protected new T AssociatedObject
		{
			get { return (T)base.AssociatedObject; }
		}
	}

	/// <summary>Runs its actions when the trigger fires; the actions attach to the trigger's element.</summary>
	public abstract class TriggerBase : AttachedObject
	{
		private static readonly DependencyPropertyKey ActionsPropertyKey =
			DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), null);

		internal TriggerBase(Type associatedType)
			: base(associatedType)
		{
			// Held in a dependency property, so that the actions take the trigger's data context.
			SetValue(ActionsPropertyKey, new TriggerActionCollection());
		}

		public TriggerActionCollection Actions
		{
			get { return (TriggerActionCollection)GetValue(ActionsPropertyKey.DependencyProperty); }
		}

		internal override void OnAttachedCore()
		{
			base.OnAttachedCore();
			Actions.Attach(base.AssociatedObject);
		}

		internal override void OnDetachingCore()
		{
			base.OnDetachingCore();
			Actions.Detach();
		}

		protected void InvokeActions(object parameter)
		{
			foreach (TriggerAction action in Actions) action.CallInvoke(parameter);
		}
	}

	public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
	{
		protected TriggerBase()
			: base(typeof(T))
		{
		}

		protected new T AssociatedObject
		{
			get { return (T)base.AssociatedObject; }
		}
	}

	public abstract class TriggerAction : AttachedObject
	{
		internal TriggerAction(Type associatedType)
			: base(associatedType)
		{
		}

		internal void CallInvoke(object parameter)
		{
			Invoke(parameter);
		}

		protected abstract void Invoke(object parameter);
	}

	public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
	{
		protected TriggerAction()
			: base(typeof(T))
		{
		}

		protected new T AssociatedObject
		{
			get { return (T)base.AssociatedObject; }
		}
	}
}
