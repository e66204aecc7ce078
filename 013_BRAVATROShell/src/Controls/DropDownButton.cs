/*
 * A toggle button that drives an attached Popup or ContextMenu: checking opens it, unchecking
 * closes it, and its Closed event unchecks the button so both states stay in step. While the
 * drop-down is open, the hosting window's PreviewMouseDown is watched, and a press anywhere
 * outside the button unchecks it, which in turn closes the drop-down. The two property-change
 * callbacks attach and detach these handlers whenever a drop-down is assigned or replaced.
 */
namespace BRAVATRO.Shell.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;


	public class DropDownButton : ToggleButton
	{

		public static readonly DependencyProperty DropDownContextMenuProperty = DependencyProperty.Register("DropDownContextMenu", typeof(ContextMenu), typeof(DropDownButton), new UIPropertyMetadata(HandleDropDownContextMenuChanged));
		public static readonly DependencyProperty DropDownPopupProperty = DependencyProperty.Register("DropDownPopup", typeof(Popup), typeof(DropDownButton), new UIPropertyMetadata(HandleDropDownPopupChanged));

		/// <summary>
		/// Window that hosts the button, captured when the drop-down opens so the handler added to
		/// that same window's PreviewMouseDown can be removed when it closes; stays null if the
		/// button is not inside a window.
		/// </summary>
		private Window _mainWindow;
		static DropDownButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownButton), new FrameworkPropertyMetadata(typeof(DropDownButton)));
		}
		private void HandleCheckedChanged(object sender, RoutedEventArgs e)
		{
			if (DropDownPopup != null)
			{
				DropDownPopup.IsOpen = true;
			}

			if (DropDownContextMenu != null)
			{
				DropDownContextMenu.IsOpen = true;
			}
		}

		private void HandlePopupContentClosed(object sender, EventArgs e)
		{
			if (_mainWindow != null)
			{
				_mainWindow.PreviewMouseDown -= OnMainWindowPreviewMouseDown;
			}

			IsChecked = false;
		}

		private void HandlePopupContentOpened(object sender, EventArgs e)
		{
			_mainWindow = Window.GetWindow(this);

			if (_mainWindow != null)
			{
				_mainWindow.PreviewMouseDown += OnMainWindowPreviewMouseDown;
			}
		}

		private void HandleUncheckedChanged(object sender, RoutedEventArgs e)
		{
			if (DropDownPopup != null)
			{
				DropDownPopup.IsOpen = false;
			}

			if (DropDownContextMenu != null)
			{
				DropDownContextMenu.IsOpen = false;
			}
		}

		private void OnMainWindowPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Presses on the button itself are left to the ToggleButton's own click handling,
			// which unchecks it; unchecking here as well would let that same click check it again
			// and reopen the drop-down.
			if (IsMouseOver)
			{
				return;
			}

			IsChecked = false;

			if (_mainWindow != null)
			{
				_mainWindow.PreviewMouseDown -= OnMainWindowPreviewMouseDown;
			}
		}

		public ContextMenu DropDownContextMenu
		{
			get
			{
				return GetValue(DropDownContextMenuProperty) as ContextMenu;
			}
			set { SetValue(DropDownContextMenuProperty, value); }
		}

		private static void HandleDropDownContextMenuChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			DropDownButton sender = (DropDownButton)o;
			ContextMenu oldPopup = (ContextMenu)e.OldValue;
			ContextMenu newPopup = (ContextMenu)e.NewValue;

			// Handlers from the previous menu are removed first, including the button's Checked
			// and Unchecked hooks, so a replaced menu no longer reacts to the toggle.
			if (oldPopup != null)
			{
				oldPopup.Opened -= sender.HandlePopupContentOpened;
				oldPopup.Closed -= sender.HandlePopupContentClosed;
				sender.Checked -= sender.HandleCheckedChanged;
				sender.Unchecked -= sender.HandleUncheckedChanged;
			}

			if (newPopup == null)
			{
				return;
			}

			newPopup.PlacementTarget = sender;
			newPopup.Placement = PlacementMode.Bottom;
			newPopup.Opened += sender.HandlePopupContentOpened;
			newPopup.Closed += sender.HandlePopupContentClosed;
			// StaysOpen true keeps the menu from closing itself on outside clicks; closing is left
			// to the window hook and the Unchecked handler.
			newPopup.StaysOpen = true;
			sender.Checked += sender.HandleCheckedChanged;
			sender.Unchecked += sender.HandleUncheckedChanged;
		}

		public Popup DropDownPopup
		{
			get
			{
				return (Popup)GetValue(DropDownPopupProperty);
			}
			set { SetValue(DropDownPopupProperty, value); }
		}

		private static void HandleDropDownPopupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			DropDownButton sender = (DropDownButton)d;
			Popup oldPopup = (Popup)e.OldValue;
			Popup newPopup = (Popup)e.NewValue;

			if (oldPopup != null)
			{
				oldPopup.Opened -= sender.HandlePopupContentOpened;
				oldPopup.Closed -= sender.HandlePopupContentClosed;
				sender.Checked -= sender.HandleCheckedChanged;
				sender.Unchecked -= sender.HandleUncheckedChanged;
			}

			if (newPopup == null)
			{
				return;
			}

			newPopup.PlacementTarget = sender;
			newPopup.Placement = PlacementMode.Bottom;
			newPopup.Opened += sender.HandlePopupContentOpened;
			newPopup.Closed += sender.HandlePopupContentClosed;
			newPopup.StaysOpen = true;
			// Unlike the ContextMenu path, the Popup also gets AllowsTransparency so its content
			// can render with non-opaque areas.
			newPopup.AllowsTransparency = true;
			sender.Checked += sender.HandleCheckedChanged;
			sender.Unchecked += sender.HandleUncheckedChanged;
		}
	}
}
