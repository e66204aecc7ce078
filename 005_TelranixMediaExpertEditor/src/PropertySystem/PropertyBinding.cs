/*
 * Links a PropertyEntry to a DependencyProperty through the ISupportInitialize pattern. A caller
 * sets one or both, and EndInit then derives the missing side, finishes the entry's own
 * initialization, freezes the binding and marks it initialized, after which both sides are fixed.
 * The attached Bindings property stores one PropertyBindingSet per object, which GetBindings
 * creates on first use.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.PropertySystem
{
	public sealed class PropertyBinding : Freezable, ISupportInitialize
	{
		// records the target

		private DependencyProperty _targetProperty;

		#region Dependency Properties

		public static readonly DependencyProperty BindingsProperty = DependencyProperty.RegisterAttached("Bindings", typeof(PropertyBindingSet), typeof(PropertyBinding), new UIPropertyMetadata());

		public static readonly DependencyProperty PropertyEntryProperty = DependencyProperty.Register("PropertyEntry", typeof(PropertyEntry), typeof(PropertyBinding), new UIPropertyMetadata(HandlePropertyEntryChanged));

		private static void HandlePropertyEntryChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var binding = (PropertyBinding)o;

			// Before EndInit the entry may change freely. Afterwards the old entry is written back
			// and the change is rejected.
			if (!binding.IsInitialized)
				return;

			o.SetValue(e.Property, e.OldValue);

			throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);
		}

		#endregion

		#region Methods

		public void BeginInit()
		{
			if (IsInitialized)
				throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);
		}

		public new PropertyBinding Clone()
		{
			return (PropertyBinding)base.Clone();
		}

		/// <summary>
		/// _targetProperty is a plain field, and Freezable cloning copies only dependency property
		/// values, so without this copy the clone would lose it. IsInitialized is not copied, so a
		/// clone starts uninitialized.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new PropertyBinding
			{
				_targetProperty = _targetProperty
			};
		}

		public void EndInit()
		{
			if (IsInitialized)
				throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

			if (PropertyEntry == null && TargetProperty == null)
				throw new InvalidOperationException("PropertyEntry or TargetProperty is required.");

			// With only TargetProperty set, the entry is looked up from it. With only
			// PropertyEntry set, the target becomes the entry's DependencyProperty.
			if (PropertyEntry == null)
				PropertyEntry = PropertyEntry.FromProperty(TargetProperty);

			if (TargetProperty == null)
				TargetProperty = PropertyEntry.DependencyProperty;

			if (!PropertyEntry.IsInitialized)
				PropertyEntry.EndInit();

			// Freezing comes before the flag is set, so IsInitialized being true always means the
			// object is frozen.
			if (!IsFrozen)
				Freeze();

			IsInitialized = true;
		}

		/// <summary>
		/// Returns true without calling the base, so freezing never fails and values held in this
		/// object's dependency properties are not frozen with it.
		/// </summary>
		protected override bool FreezeCore(bool isChecking)
		{
			return true;
		}

		public static PropertyBindingSet GetBindings(DependencyObject target)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			var bindings = (PropertyBindingSet)target.GetValue(BindingsProperty);

			// The set is created on first request and stored, so later calls return the same set.
			if (bindings == null)
			{
				bindings = new PropertyBindingSet();
				target.SetValue(BindingsProperty, bindings);
			}

			return bindings;
		}

		public static void SetBindings(DependencyObject target, PropertyBindingSet value)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			target.SetValue(BindingsProperty, value);
		}

		#endregion

		#region Properties

		public bool IsInitialized { get; private set; }

		public PropertyEntry PropertyEntry
		{
			get { return (PropertyEntry)GetValue(PropertyEntryProperty); }
			set { SetValue(PropertyEntryProperty, value); }
		}

		public DependencyProperty TargetProperty
		{
			get { return _targetProperty; }
			set
			{
				if (IsInitialized)
					throw new InvalidOperationException(Resources.InvalidOperation_ObjectInitialized);

				_targetProperty = value;
			}
		}

		#endregion
	}
}
