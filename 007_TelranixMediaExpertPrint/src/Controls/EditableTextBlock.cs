/*
 * A caption control that swaps its Content between a wrapping TextBlock and a single-line TextBox,
 * so IsEditing is simply whether the box is the current content. Turning editing on copies Text
 * into the box, shows it, focuses it and selects all of it. EndEdit swaps back and, when it keeps
 * a changed value, writes Text and raises the bubbling TextChanged event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.MediaExpert.Print.Controls
{
    /// <summary>
    /// A caption text that switches to a text box while IsEditing is set (the print page sets it on a
    /// double click). Enter or leaving the box keeps the edit and raises TextChanged; Escape drops
    /// it. Text set from code raises no TextChanged.
    /// </summary>
    public class EditableTextBlock : ContentControl
    {
        public static readonly RoutedEvent TextChangedEvent =
            EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(EditableTextBlock));

        /// <summary>
        /// The change callback copies every new value into _block, including values written by
        /// EndEdit, so the block never needs refreshing anywhere else.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBlock),
                                        new FrameworkPropertyMetadata(null, (d, e) => ((EditableTextBlock)d)._block.Text = (string)e.NewValue));

        private readonly TextBlock _block = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly TextBox _box = new TextBox { AcceptsReturn = false };

        public EditableTextBlock()
        {
            Content = _block;
            // Losing focus counts as accepting the edit.
            _box.LostFocus += (s, e) => EndEdit(true);
            _box.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter || e.Key == Key.Escape)
                {
                    // Enter keeps the text and Escape discards it; marking the key handled stops
                    // it from reaching outer handlers.
                    EndEdit(e.Key == Key.Enter);
                    e.Handled = true;
                }
            };
        }

        public event RoutedPropertyChangedEventHandler<string> TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public TextDecorationCollection Underline
        {
            get { return _block.TextDecorations; }
            set { _block.TextDecorations = value; }
        }

        public bool IsEditing
        {
            get { return Content == _box; }
            set
            {
                if (value == IsEditing)
                    return;
                if (!value)
                {
                    // Switching editing off from code discards the typed text, unlike losing
                    // focus, which keeps it.
                    EndEdit(false);
                    return;
                }
                _box.Text = Text;
                Content = _box;
                _box.Focus();
                _box.SelectAll();
            }
        }

        private void EndEdit(bool keep)
        {
            // Guards against running twice, since both the key handler and LostFocus can call
            // EndEdit for a single edit.
            if (!IsEditing)
                return;
            // The block is shown again before the text is compared, so a discarded or unchanged
            // edit still leaves editing mode.
            Content = _block;
            string old = Text;
            // Unchanged text raises no event; retyping "abc" over "abc" returns here.
            if (!keep || _box.Text == old)
                return;
            Text = _box.Text;
            // old was read before Text was overwritten, so the event carries both the old and the
            // new text.
            RaiseEvent(new RoutedPropertyChangedEventArgs<string>(old, _box.Text, TextChangedEvent));
        }
    }
}
