// Stand-in for System.Windows.Interactivity (the Blend behaviors library): behaviors, triggers and trigger actions
// that attach to an element through the attached collections of Interaction.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
	/// <summary>An object that attaches to one element at a time.</summary>
	public interface IAttachedObject
	{
		DependencyObject AssociatedObject { get; }

		void Attach(DependencyObject dependencyObject);

		void Detach();
	}

	public static class Interaction
	{
		private static readonly DependencyProperty BehaviorsProperty =
			DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction));

		private static readonly DependencyProperty TriggersProperty =
			DependencyProperty.RegisterAttached("Triggers", typeof(TriggerCollection), typeof(Interaction));

		/// <summary>The element's behaviors; one added is attached to the element, one removed is detached.</summary>
		public static BehaviorCollection GetBehaviors(DependencyObject obj)
		{
			return GetCollection<BehaviorCollection, Behavior>(obj, BehaviorsProperty);
		}

		/// <summary>The element's triggers; one added is attached to the element, with its actions.</summary>
		public static TriggerCollection GetTriggers(DependencyObject obj)
		{
			return GetCollection<TriggerCollection, TriggerBase>(obj, TriggersProperty);
		}

		private static TCollection GetCollection<TCollection, T>(DependencyObject obj, DependencyProperty property)
			where TCollection : AttachableCollection<T>, new()
			where T : IAttachedObject
		{
			var collection = (TCollection)obj.GetValue(property);
			if (collection == null)
			{
				collection = new TCollection();
				obj.SetValue(property, collection);
				collection.Attach(obj);
			}
			return collection;
		}
	}

	/// <summary>Attaches its items to the collection's element while the collection itself is attached.</summary>
	public abstract class AttachableCollection<T> : Collection<T>, IAttachedObject where T : IAttachedObject
	{
		public DependencyObject AssociatedObject { get; private set; }

		public void Attach(DependencyObject dependencyObject)
		{
			AssociatedObject = dependencyObject;
			foreach (T item in this) item.Attach(dependencyObject);
		}

		public void Detach()
		{
			foreach (T item in this) item.Detach();
			AssociatedObject = null;
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			if (AssociatedObject != null) item.Attach(AssociatedObject);
		}

		protected override void SetItem(int index, T item)
		{
			if (AssociatedObject != null) this[index].Detach();
			base.SetItem(index, item);
			if (AssociatedObject != null) item.Attach(AssociatedObject);
		}

		protected override void RemoveItem(int index)
		{
			if (AssociatedObject != null) this[index].Detach();
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			if (AssociatedObject != null) foreach (T item in this) item.Detach();
			base.ClearItems();
		}
	}

	public sealed class BehaviorCollection : AttachableCollection<Behavior>
	{
	}

	public sealed class TriggerCollection : AttachableCollection<TriggerBase>
	{
	}

	public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
	{
	}

	/// <summary>
	/// The common attach logic: an object attaches to one element of its associated type at a time, and must be
	/// detached before it attaches elsewhere.
	/// </summary>
	public abstract class AttachedObject : DependencyObject, IAttachedObject
	{
		private readonly Type _associatedType;

		internal AttachedObject(Type associatedType)
		{
			_associatedType = associatedType;
		}

		protected DependencyObject AssociatedObject { get; private set; }

		DependencyObject IAttachedObject.AssociatedObject
		{
			get { return AssociatedObject; }
		}

		public void Attach(DependencyObject dependencyObject)
		{
			if (dependencyObject == AssociatedObject) return;
			if (AssociatedObject != null)
				throw new InvalidOperationException(GetType().Name + " is already attached to another object.");
			if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
				throw new InvalidOperationException(GetType().Name + " cannot attach to a " + dependencyObject.GetType().Name + ".");
			AssociatedObject = dependencyObject;
			if (dependencyObject != null) OnAttachedCore();
		}

		public void Detach()
		{
			if (AssociatedObject == null) return;
			OnDetachingCore();
			AssociatedObject = null;
		}

		internal virtual void OnAttachedCore()
		{
			OnAttached();
		}

		internal virtual void OnDetachingCore()
		{
			OnDetaching();
		}

		/// <summary>Called after the object is attached to its AssociatedObject.</summary>
		protected virtual void OnAttached()
		{
		}

		/// <summary>Called while the object is being detached, with AssociatedObject still set.</summary>
		protected virtual void OnDetaching()
		{
		}
	}
}
