/*
 * Keeps a tool combo box's selection and its item collection's current item in step with each
 * other, and runs SetToolCommand only when the user picks a different tool. The Loaded and
 * CurrentChanged handlers copy Items.CurrentItem into SelectedItem under the _ignoreChanges guard,
 * so OnSelectionChanged ignores selection changes the control makes itself. OnSelectionChanged
 * moves the current item to the picked tool and then executes the command.
 */
namespace BRAVATRO.Shell.Controls
{
    using Telranix.MediaExpert.Editor.Tools;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class ToolComboBox : ComboBox
    {
        public static readonly DependencyProperty SetToolCommandProperty = DependencyProperty.Register("SetToolCommand", typeof(ICommand), typeof(ToolComboBox), new UIPropertyMetadata());

        /// <summary>
        /// Set while the control writes SelectedItem itself. Each writer saves and restores the
        /// previous value rather than clearing it, so a write made inside another guarded write
        /// stays suppressed until the outer one finishes.
        /// </summary>
        private bool _ignoreChanges;

        public ToolComboBox()
        {
            Loaded += HandleLoaded;
            Items.CurrentChanged += HandleCurrentChanged;
        }

        static ToolComboBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolComboBox), new FrameworkPropertyMetadata(typeof(ToolComboBox)));
        }

        private void HandleCurrentChanged(object sender, EventArgs e)
        {
            bool ignoreChanges = _ignoreChanges;
            _ignoreChanges = true;
            try
            {
                // Update the combo box's selected item based on the current item
                SelectedItem = Items.CurrentItem;
            }
            finally
            {
                _ignoreChanges = ignoreChanges;
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // With no current item, such as before anything has been made current, the first item
            // is made current so the combo box does not load empty.
            if (Items.IsCurrentBeforeFirst || Items.IsCurrentAfterLast)
            {
                Items.MoveCurrentToFirst();
            }

            bool ignoreChanges = _ignoreChanges;
            _ignoreChanges = true;
            try
            {
                SelectedItem = Items.CurrentItem;
            }
            finally
            {
                _ignoreChanges = ignoreChanges;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Selection changes made by the control itself, made before loading, or made when no
            // command is bound neither move the current item nor run the command.
            if (_ignoreChanges || !IsLoaded || SetToolCommand == null)
            {
                return;
            }

            var existingTool = Items.CurrentItem as Tool;
            var selectedTool = e.AddedItems.OfType<Tool>().FirstOrDefault();

            // When the pick already matches the current item, running the command again is
            // skipped.
            if (selectedTool == existingTool)
            {
                return;
            }

            // Moving the current item raises CurrentChanged. HandleCurrentChanged then writes back
            // the same SelectedItem under the guard, so this method does not run the command
            // twice.
            Items.MoveCurrentTo(selectedTool);
            SetToolCommand.Execute(selectedTool);
        }

        public ICommand SetToolCommand
        {
            get { return (ICommand)GetValue(SetToolCommandProperty); }
            set { SetValue(SetToolCommandProperty, value); }
        }
    }
}
