// Stand-in for System.Windows.Interactivity (the Blend behaviors library): behaviors, triggers and trigger actions
// that attach to an element through the attached collections of Interaction.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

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
		// Registered under other names than Behaviors and Triggers: WPF's XAML reader reads a dependency property
		// of the member's name directly (null before the first Get), so XAML must reach the collections through
		// GetBehaviors and GetTriggers, which create them.
		private static readonly DependencyProperty BehaviorsProperty =
			DependencyProperty.RegisterAttached("BehaviorsStore", typeof(BehaviorCollection), typeof(Interaction));

		private static readonly DependencyProperty TriggersProperty =
			DependencyProperty.RegisterAttached("TriggersStore", typeof(TriggerCollection), typeof(Interaction));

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
			where T : DependencyObject, IAttachedObject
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

	/// <summary>
	/// Attaches its items to the collection's element while the collection itself is attached. A freezable
	/// collection, so that its items (freezables too) take the element's data context for their bindings.
	/// </summary>
	public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
		where T : DependencyObject, IAttachedObject
	{
		private readonly List<T> _attached = new List<T>();

		protected AttachableCollection()
		{
			((INotifyCollectionChanged)this).CollectionChanged += HandleCollectionChanged;
		}

		public DependencyObject AssociatedObject { get; private set; }

		public void Attach(DependencyObject dependencyObject)
		{
			AssociatedObject = dependencyObject;
			foreach (T item in this) AttachItem(item);
		}

		public void Detach()
		{
			foreach (T item in _attached.ToArray()) DetachItem(item);
			AssociatedObject = null;
		}

		private void AttachItem(T item)
		{
			if (AssociatedObject == null || _attached.Contains(item)) return;
			item.Attach(AssociatedObject);
			_attached.Add(item);
		}

		private void DetachItem(T item)
		{
			if (!_attached.Remove(item)) return;
			item.Detach();
		}

		private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Items no longer in the collection are detached, new ones attached (a reset gives no old items).
			foreach (T item in _attached.Where(i => !Contains(i)).ToArray()) DetachItem(item);
			foreach (T item in this) AttachItem(item);
		}
	}

	public sealed class BehaviorCollection : AttachableCollection<Behavior>
	{
		protected override Freezable CreateInstanceCore()
		{
			return new BehaviorCollection();
		}
	}

	public sealed class TriggerCollection : AttachableCollection<TriggerBase>
	{
		protected override Freezable CreateInstanceCore()
		{
			return new TriggerCollection();
		}
	}

	public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
	{
		protected override Freezable CreateInstanceCore()
		{
			return new TriggerActionCollection();
		}
	}

	/// <summary>
	/// The common attach logic: an object attaches to one element of its associated type at a time, and must be
	/// detached before it attaches elsewhere. A freezable, so that its bindings take the element's data context.
	/// </summary>
	public abstract class AttachedObject : Freezable, IAttachedObject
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

		protected override Freezable CreateInstanceCore()
		{
			return (Freezable)Activator.CreateInstance(GetType());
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
