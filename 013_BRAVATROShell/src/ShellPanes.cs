/*
 * Builds small modal panes in code on a shared base. Each pane stacks text and controls above a
 * right-aligned row of buttons inside a centred white border, and reports its end through the
 * Closed event. The welcome pane stores the start-up choice in the shell settings before it
 * closes. The save pane names the edited tray items, then saves them and shuts the main window,
 * shuts it without saving, or only closes itself.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BRAVATRO.Shell.Browser;
using BRAVATRO.Shell.Properties;
using BRAVATRO.Shell.Settings;

namespace BRAVATRO.Shell
{
    /// <summary>A modal pane of text and buttons, built in code: the base of the shell's small panes.</summary>
    public abstract class ShellPane : UserControl, IModalDialog
    {
        private readonly StackPanel _panel = new StackPanel { Margin = new Thickness(16) };
        private readonly StackPanel _buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };

        protected ShellPane()
        {
            // The button row is added first and so stays last, because AddElement inserts every
            // later child just before it.
            _panel.Children.Add(_buttons);
            Content = new Border { Child = _panel, Background = System.Windows.Media.Brushes.White, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, MaxWidth = 480 };
        }

        public event EventHandler Closed;

        public void Close()
        {
            var handler = Closed;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Count - 1 is the index of the button row. For example, after two AddText calls the
        /// children are text, text, buttons, so content shows in the order it is added.
        /// </summary>
        protected void AddElement(UIElement element) { _panel.Children.Insert(_panel.Children.Count - 1, element); }

        protected void AddText(string text) { AddElement(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) }); }

        protected void AddButton(string text, Action action)
        {
            var button = new Button { Content = text, MinWidth = 75, Margin = new Thickness(8, 8, 0, 0) };
            // Buttons line up left to right in the order they are added, and each click runs the
            // action again.
            button.Click += (s, e) => action();
            _buttons.Children.Add(button);
        }
    }

    /// <summary>Greets the user at the first start; the box chooses whether it shows again.</summary>
    public class WelcomeScreen : ShellPane
    {
        private readonly CheckBox _showAgain = new CheckBox { Content = "Show at start", IsChecked = true };

        public WelcomeScreen()
        {
            var app = Application.Current as App;
            AddText("Welcome to " + (app == null ? "BRAVATRO" : app.ApplicationLongName) + ".");
            AddElement(_showAgain);
            AddButton(Properties.Resources.Ok, () => {
                // The property is set from outside after construction. If it stays null, the
                // choice is not stored, but the pane still closes.
                if (ShellSettingsService != null)
                {
                    ShellSettingsService.Settings.ShowWelcomeScreen = _showAgain.IsChecked == true;
                    ShellSettingsService.Settings.IsInitialized = true;
                    ShellSettingsService.Save();
                }

                Close();
            });
        }

        public ShellSettingsService ShellSettingsService { get; set; }
    }

    /// <summary>Asked when the program closes with edited tray photos: save them over their files, close without
    /// saving, or go back.</summary>
    public class MultiDocumentSavePane : ShellPane
    {
        public MultiDocumentSavePane()
        {
            // The dirty items are taken once, when the pane is built, so items edited later are
            // neither named nor saved.
            var dirty = ProjectItemCollection.Current.Where(i => i.IsDirty).ToList();
            AddText(string.Format(Properties.Resources.PP_DoYouWantToSaveChanges, string.Join(", ", dirty.Select(i => System.IO.Path.GetFileName(i.Filename)))));
            AddButton(Properties.Resources.Yes, () => {
                // Items without a file name are skipped and keep their dirty state when the window
                // then closes.
                foreach (var item in dirty.Where(i => !string.IsNullOrEmpty(i.Filename)))
                {
                    // If the trial check fails, the loop stops and the pane stays open. Items
                    // already saved in this pass stay saved and clean.
                    if (!TrialFeatures.Current.EditSave.ApplyOrRegister()) { return; }
                    item.SaveFullBitmapSource(item.Filename);
                    item.Document.IsDirty = false;
                }

                CloseWindow();
            });
            AddButton(Properties.Resources.No, CloseWindow);
            // Cancel closes only the pane and leaves the program running.
            AddButton(Properties.Resources.Cancel, Close);
        }

        private void CloseWindow()
        {
            // The pane closes first. Then, if the main window is the shell's MainWindow, it is
            // told to close the application without saving.
            Close();
            var window = Application.Current.MainWindow as MainWindow;
            if (window != null) { window.CloseApplicationWithoutSave(); }
        }
    }
}
