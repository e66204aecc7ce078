using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.MediaExpert.Editor.Behaviors
{
	/// <summary>
	/// Represents a behavior that prevents a <see cref="T:System.Windows.Controls.ComboBox" />
	/// from taking the focus.
	/// </summary>
	public sealed class ComboKeepFocusBehavior : BehaviorBase<ComboBox>
	{
		private void HandleDropDownClosed(object sender, EventArgs e)
		{
			// Does nothing unless focus was recorded before the combo took it.
			if (_inputElement == null) return;
			Keyboard.Focus(_inputElement);
			_inputElement = null;
		}

		private void HandlePreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Only the first focus holder is kept, so focus moving inside the combo does not
			// overwrite it.
			if (_inputElement != null && AssociatedObject.IsKeyboardFocusWithin) return;
			// Keyboard.FocusedElement is still the previous element during the preview event, so
			// this captures where focus came from.
			_inputElement = Keyboard.FocusedElement;
		}

		private System.Windows.IInputElement _inputElement;

		/// <summary>
		/// Called after the behavior is attached to an <see cref="System.Windows.Interactivity.Behavior{T}.AssociatedObject" />.
		/// </summary>
		/// <remarks>
		/// Override this to hook up functionality to the <see cref="System.Windows.Interactivity.Behavior{T}.AssociatedObject" />.
		/// </remarks>
		protected override void OnAttached()
		{
			base.OnAttached();
			ComboBox comboBox = AssociatedObject;
			comboBox.PreviewGotKeyboardFocus += HandlePreviewGotKeyboardFocus;
			comboBox.DropDownClosed += HandleDropDownClosed;
		}

		/// <summary>
		/// Called when the behavior is being detached from its
		/// <see cref="System.Windows.Interactivity.Behavior{T}.AssociatedObject" />, but before it has actually occurred.
		/// </summary>
		/// <remarks>
		/// Override this to unhook functionality from the <see cref="System.Windows.Interactivity.Behavior{T}.AssociatedObject" />.
		/// </remarks>
		protected override void OnDetaching()
		{
			ComboBox comboBox = AssociatedObject;
			comboBox.PreviewGotKeyboardFocus -= HandlePreviewGotKeyboardFocus;
			comboBox.DropDownClosed -= HandleDropDownClosed;
			base.OnDetaching();
		}
	}
}
