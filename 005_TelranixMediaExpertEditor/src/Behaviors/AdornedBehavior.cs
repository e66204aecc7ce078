using System.Windows;

namespace Telranix.MediaExpert.Editor.Behaviors
{
	/// <summary>
	/// Describes a behavior that can be applied to an element that is adorned by
	/// an <see cref="Telranix.MediaExpert.Editor.Adorner" />.
	/// </summary>
	[StyleTypedProperty(Property = "AdornerStyle", StyleTargetType = typeof(Adorner))]
	public abstract class AdornedBehavior<T, TAdorner> : BehaviorBase<T>
		where T : FrameworkElement
		where TAdorner : Adorner
	{
		/// <summary>
		/// Identifies the <see cref="AdornerStyle" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty AdornerStyleProperty =
			DependencyProperty.Register(
				"AdornerStyle",
				typeof(Style),
				typeof(AdornedBehavior<T, TAdorner>),
				new UIPropertyMetadata(null, HandleAdornerStyleChanged));

		private TAdorner _adorner;

		/// <summary>
		/// Called when a adorner should be displayed.
		/// </summary>
		/// <returns>Returns the visible adorner for the behavior of type <see cref="Adorner" />.</returns>
		protected abstract TAdorner OnRequestAdorner();

		/// <summary>
		/// Hides the adorner if it has been shown.
		/// </summary>
		public virtual void HideAdorner()
		{
			if (Adorner == null) return;
			OnReleaseAdorner();
			// Removing the adorner from its collection also detaches it and takes it out of the
			// layer panel.
			Adorner.AssociatedCollection.Remove(Adorner);
			Adorner = null;
		}

		/// <summary>
		/// Called when the value of the <see cref="AdornerStyle" /> property changed.
		/// </summary>
		/// <param name="oldStyle">The old adorner style.</param>
		/// <param name="newStyle">The new adorner style.</param>
		protected virtual void OnAdornerStyleChanged(Style oldStyle, Style newStyle)
		{
			// A style change is pushed to an adorner that is already shown; a new adorner gets it
			// in the Adorner setter.
			if (Adorner != null) Adorner.Style = newStyle;
		}

		/// <summary>
		/// Called after the behavior is attached to an <see cref="System.Windows.Interactivity.Behavior{T}.AssociatedObject" />.
		/// </summary>
		/// <remarks>Override this to hook up functionality to the <see cref="System.Windows.Interactivity.Behavior{T}.AssociatedObject" />.</remarks>
		protected override void OnAttached()
		{
			base.OnAttached();
			ShowAdorner();
		}

		/// <summary>
		/// Called when the behavior is being detached from its <see cref="System.Windows.Interactivity.Behavior{T}.AssociatedObject" />, but before it has actually occurred.
		/// </summary>
		/// <remarks>Override this to unhook functionality from the <see cref="System.Windows.Interactivity.Behavior{T}.AssociatedObject" />.</remarks>
		protected override void OnDetaching()
		{
			base.OnDetaching();
			HideAdorner();
		}

		/// <summary>
		/// Called when the value of the <see cref="BehaviorBase{T}.IsEnabled" /> property
		/// changed.
		/// </summary>
		/// <param name="isEnabled">A value that determines whether the behavior is enabled.</param>
		protected override void OnIsEnabledChanged(bool isEnabled)
		{
			base.OnIsEnabledChanged(isEnabled);

			// Disabling hides the adorner and enabling shows it again, without detaching the
			// behavior.
			if (isEnabled)
			{
				ShowAdorner();
			}
			else
			{
				HideAdorner();
			}
		}

		/// <summary>
		/// Called before the adorner is removed from the adorned element.
		/// </summary>
		protected virtual void OnReleaseAdorner()
		{
		}

		/// <summary>
		/// Called when the adorner should be displayed.
		/// </summary>
		public virtual void ShowAdorner()
		{
			// Does nothing when disabled, not yet attached, or already showing, so repeated calls
			// create only one adorner.
			if (!IsEnabled || AssociatedObject == null || Adorner != null) return;

			Adorner = OnRequestAdorner();
			AdornerCollection adorners = Editor.Adorner.GetAdorners(AssociatedObject);
			adorners.Add(Adorner);
		}

		/// <summary>
		/// Gets the adorned element behavior.
		/// </summary>
		/// <value>The adorned element behavior.</value>
		protected TAdorner Adorner
		{
			get { return _adorner; }
			set
			{
				_adorner = value;
				// A null AdornerStyle leaves the adorner's default style in place.
				if (value != null && AdornerStyle != null)
				{
					value.Style = AdornerStyle;
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Style" /> that should be applied to the
		/// adorner of type <typeparamref name="TAdorner" /> that is provided by the behavior.
		/// </summary>
		/// <value>The <see cref="Style" /> that should be applied to the
		/// <see cref="Adorner" /> that is provided by the <see cref="AdornedBehavior{T,TAdorner}" />.
		/// The default is <c>null</c>.</value>
		public Style AdornerStyle
		{
			get { return (Style)GetValue(AdornerStyleProperty); }
			set { SetValue(AdornerStyleProperty, value); }
		}

		private static void HandleAdornerStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var behavior = (AdornedBehavior<T, TAdorner>)o;
			behavior.OnAdornerStyleChanged((Style)e.OldValue, (Style)e.NewValue);
		}
	}
}
