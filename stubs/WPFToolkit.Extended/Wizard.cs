// Stand-in for the Wizard and WizardPage controls of WPFToolkit.Extended (the Extended WPF Toolkit): a wizard
// that shows one page at a time above Help, Back, Next, Finish and Cancel buttons.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
	public class WizardPage : ContentControl
	{
		/// <summary>
		/// Here a change of CanFinish on the shown page leaves the Finish button as it is until the
		/// page or the items change.
		/// </summary>
		public static readonly DependencyProperty CanFinishProperty =
			DependencyProperty.Register("CanFinish", typeof(bool), typeof(WizardPage), new PropertyMetadata(false));

		/// <summary>Whether the wizard's Finish button is enabled while this page is shown.</summary>
		public bool CanFinish
		{
			get { return (bool)GetValue(CanFinishProperty); }
			set { SetValue(CanFinishProperty, value); }
		}
	}

	/// <summary>Its items are the WizardPages; the first is shown first.</summary>
	public class Wizard : ItemsControl
	{
		public static readonly RoutedEvent FinishEvent =
			EventManager.RegisterRoutedEvent("Finish", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Wizard));

		public static readonly RoutedEvent CancelEvent =
			EventManager.RegisterRoutedEvent("Cancel", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Wizard));

		public static readonly RoutedEvent HelpEvent =
			EventManager.RegisterRoutedEvent("Help", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Wizard));

		public static readonly DependencyProperty CurrentPageProperty =
			DependencyProperty.Register("CurrentPage", typeof(WizardPage), typeof(Wizard),
				new PropertyMetadata(null, (d, e) => ((Wizard)d).UpdateButtons()));

		private static readonly string[] ButtonNames = { "Help", "Back", "Next", "Finish", "Cancel" };
		private static readonly ControlTemplate WizardTemplate = CreateTemplate();

		private Button _back, _next, _finish;

		public Wizard()
		{
			Template = WizardTemplate;
		}

		public event RoutedEventHandler Finish
		{
			add { AddHandler(FinishEvent, value); }
			remove { RemoveHandler(FinishEvent, value); }
		}

		public event RoutedEventHandler Cancel
		{
			add { AddHandler(CancelEvent, value); }
			remove { RemoveHandler(CancelEvent, value); }
		}

		public event RoutedEventHandler Help
		{
			add { AddHandler(HelpEvent, value); }
			remove { RemoveHandler(HelpEvent, value); }
		}

		public WizardPage CurrentPage
		{
			get { return (WizardPage)GetValue(CurrentPageProperty); }
			set { SetValue(CurrentPageProperty, value); }
		}

		/// <summary>The current page above a row of buttons; the pages are shown through CurrentPage only.</summary>
		private static ControlTemplate CreateTemplate()
		{
			var root = new FrameworkElementFactory(typeof(DockPanel));
			var buttons = new FrameworkElementFactory(typeof(StackPanel));
			buttons.SetValue(DockPanel.DockProperty, Dock.Bottom);
			buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			buttons.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			foreach (string name in ButtonNames)
			{
				var button = new FrameworkElementFactory(typeof(Button), "PART_" + name);
				button.SetValue(ContentControl.ContentProperty, name);
				button.SetValue(MinWidthProperty, 75.0);
				button.SetValue(MarginProperty, new Thickness(4));
				buttons.AppendChild(button);
			}
			root.AppendChild(buttons);
			var page = new FrameworkElementFactory(typeof(ContentPresenter));
			page.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(CurrentPageProperty));
			root.AppendChild(page);
			return new ControlTemplate(typeof(Wizard)) { VisualTree = root };
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			foreach (string name in ButtonNames)
			{
				var button = GetTemplateChild("PART_" + name) as Button;
				if (button == null) continue;
				string command = name;
				button.Click += (s, e) => OnButton(command);
				if (name == "Back") _back = button;
				else if (name == "Next") _next = button;
				else if (name == "Finish") _finish = button;
			}
			UpdateButtons();
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			if (CurrentPage == null || !Items.Contains(CurrentPage))
				CurrentPage = Items.Count > 0 ? Items[0] as WizardPage : null;
			UpdateButtons();
		}

		private void OnButton(string name)
		{
			int index = Items.IndexOf(CurrentPage);
			switch (name)
			{
				case "Back": CurrentPage = (WizardPage)Items[index - 1]; break;
				case "Next": CurrentPage = (WizardPage)Items[index + 1]; break;
				// Finish and Cancel only raise their events here; the toolkit's Wizard also closes
				// its window by default.
				case "Finish": RaiseEvent(new RoutedEventArgs(FinishEvent, this)); break;
				case "Cancel": RaiseEvent(new RoutedEventArgs(CancelEvent, this)); break;
				case "Help": RaiseEvent(new RoutedEventArgs(HelpEvent, this)); break;
			}
		}

		private void UpdateButtons()
		{
			int index = Items.IndexOf(CurrentPage);
			if (_back != null) _back.IsEnabled = index > 0;
			if (_next != null) _next.IsEnabled = index >= 0 && index < Items.Count - 1;
			if (_finish != null) _finish.IsEnabled = CurrentPage != null && CurrentPage.CanFinish;
		}
	}
}
