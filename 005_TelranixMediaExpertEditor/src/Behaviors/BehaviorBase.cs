using System.Windows;
using System.Windows.Interactivity;

namespace Telranix.MediaExpert.Editor.Behaviors
{
	/// <summary>
	/// Provides a base for creating behaviors.
	/// </summary>
	public abstract class BehaviorBase<T> : Behavior<T> where T : DependencyObject
	{
		/// <summary>
		/// Identifies the <see cref="IsEnabled" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsEnabledProperty =
			DependencyProperty.Register(
				"IsEnabled",
				typeof(bool),
				typeof(BehaviorBase<T>),
				new UIPropertyMetadata(true, HandleIsEnabledChanged));

		/// <summary>
		/// Gets or sets a value that determines whether the behavior is enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if the behavior is enabled; <c>false</c> if it is disabled. The default value
		/// is <c>true</c>.
		/// </value>
		/// <remarks>
		/// <para>If you disable a behavior that was previously attached to an element,
		/// it will detach.</para>
		/// <para>If you want to remove a behavior from an element you should detach
		/// it instead of disabling it.</para>
		/// </remarks>
		public bool IsEnabled
		{
			get { return (bool)GetValue(IsEnabledProperty); }
			set { SetValue(IsEnabledProperty, value); }
		}

		private static void HandleIsEnabledChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var behavior = (BehaviorBase<T>)o;
			// Derived behaviors react through the virtual method instead of registering their own
			// callback.
			behavior.OnIsEnabledChanged((bool)e.NewValue);
		}

		/// <summary>
		/// Called when the value of the <see cref="IsEnabled" /> property changed.
		/// </summary>
		/// <param name="isEnabled">A value that determines whether the behavior is enabled.</param>
		protected virtual void OnIsEnabledChanged(bool isEnabled)
		{
		}
	}
}
