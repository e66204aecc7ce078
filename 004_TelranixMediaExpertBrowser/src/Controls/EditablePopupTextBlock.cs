/*
 * Shows text that can be switched into an edit mode, in which a popup text box is opened, selected
 * and focused. All mode changes go through the IsEditing property, whose change callback does the
 * work of entering and leaving edit mode. The keys, mouse clicks, loss of keyboard focus and the
 * popup closing only set IsEditing. The text box and popup come from the control template in
 * OnApplyTemplate, and until then changes to IsEditing are ignored. On entry the current Text is
 * kept so that Escape can put it back.
 */
using System.Windows.Threading;

namespace Telranix.MediaExpert.Browser.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Action = System.Action;
    using Brush = System.Drawing.Brush;

    /// <summary>
    ///     This control looks like a textblock, but has a textbox on top of it.
    /// </summary>
    [TemplatePart(Name = TextBoxPartName, Type = typeof(TextBox))]
    [TemplatePart(Name = PopupPartName, Type = typeof(Popup))]
    [StyleTypedProperty(Property = "TextBoxStyle", StyleTargetType = typeof(TextBox))]
    [StyleTypedProperty(Property = "TextBlockStyle", StyleTargetType = typeof(TextBlock))]
    public class EditablePopupTextBlock : Control
    {
        public const string TextBoxPartName = "TextBoxPart";
        public const string PopupPartName = "PopupPart";
        public static readonly DependencyProperty UpdateSourceOnChangeProperty = DependencyProperty.Register("UpdateSourceOnChange", typeof(bool), typeof(EditablePopupTextBlock), new UIPropertyMetadata(false));
        public static readonly DependencyProperty MouseOverBorderColorProperty = DependencyProperty.Register("MouseOverBorderColor", typeof(Brush), typeof(EditablePopupTextBlock), new UIPropertyMetadata(System.Drawing.Brushes.Transparent));
        public static readonly DependencyProperty UseLongClickToStartEditionProperty = DependencyProperty.Register("UseLongClickToStartEdition", typeof(bool), typeof(EditablePopupTextBlock), new UIPropertyMetadata(true));
        /// <summary>
        /// Binds two-way by default, so a bound source sees edit mode start and stop;
        /// HandleIsEditingChanged runs on every real change.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(EditablePopupTextBlock), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleIsEditingChanged));
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(EditablePopupTextBlock), new UIPropertyMetadata(TextWrapping.Wrap));
        /// <summary>
        /// Binds two-way by default and starts as null; Escape writes the saved text back through
        /// this property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(EditablePopupTextBlock), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null));
        public static readonly DependencyProperty TextBlockStyleProperty = DependencyProperty.Register("TextBlockStyle", typeof(Style), typeof(EditablePopupTextBlock), new UIPropertyMetadata());
        public static readonly DependencyProperty TextBoxStyleProperty = DependencyProperty.Register("TextBoxStyle", typeof(Style), typeof(EditablePopupTextBlock), new UIPropertyMetadata());

        /// <summary>
        /// Non-null only while an edit is in progress; it holds the Text from the moment edit mode
        /// began, with null turned into an empty string.
        /// </summary>
        private string _originalText;
        /// <summary>
        /// Both parts stay null until a template is applied, and also when the template lacks a
        /// part or it has another type, because of the "as" casts.
        /// </summary>
        private TextBox _textBoxPart;
        private Popup _popupPart;

        static EditablePopupTextBlock()
        {
            // Points the default style key at this type so that the theme style supplies the
            // template holding the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditablePopupTextBlock), new FrameworkPropertyMetadata(typeof(EditablePopupTextBlock)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _textBoxPart = GetTemplateChild(TextBoxPartName) as TextBox;
            _popupPart = GetTemplateChild(PopupPartName) as Popup;
            if (_popupPart != null)
            {
                // However the popup gets closed, edit mode ends with it, so IsEditing never stays
                // true with no popup on screen.
                _popupPart.Closed += PopupPartClosed;
            }
        }

        private void PopupPartClosed(object sender, EventArgs e)
        {
            IsEditing = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.Key)
            {
                // F2 enters edit mode, the same as a click on a focused control.
                case Key.F2:
                    IsEditing = true;
                    break;

                case Key.Escape:
                    // _originalText is set only when edit mode starts and is cleared when edit
                    // mode ends, so Text is restored before leaving edit mode. A
                    // second Escape, or an Escape outside edit mode, leaves Text alone.
                    if (_originalText != null)
                    {
                        Text = _originalText;
                        _originalText = null;
                    }

                    IsEditing = false;

                    // Marked handled so that elements higher in the tree do not also act on the
                    // Escape.
                    e.Handled = true;
                    break;

                // Return leaves edit mode and keeps whatever Text now holds; the key is not marked
                // handled.
                case Key.Return:
                    IsEditing = false;
                    break;
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // Edit mode ends as soon as keyboard focus is no longer on this control or inside it.
            if (!(bool)e.NewValue)
            {
                IsEditing = false;
            }
        }
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A click already handled by the base class or a child neither focuses the control nor
            // starts editing.
            if (e.Handled)
            {
                return;
            }

            // When long click is on, the first click on an unfocused control only focuses it and a
            // later click starts editing; when it is off, every click starts editing.
            if (UseLongClickToStartEdition && !IsFocused && !IsKeyboardFocused && !IsKeyboardFocusWithin)
            {
                Action action = () => Focus();
                // Focus is queued on the dispatcher instead of being called directly, so it runs
                // after the current mouse event has finished.
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, action);
            }
            else
            {
                // Marked handled so that the click that opens the editor is not processed again
                // further up.
                e.Handled = true;
                IsEditing = true;
            }
        }

        public bool UpdateSourceOnChange
        {
            get { return (bool)GetValue(UpdateSourceOnChangeProperty); }
            set { SetValue(UpdateSourceOnChangeProperty, value); }
        }
        public Brush MouseOverBorderColor
        {
            get { return (Brush)GetValue(MouseOverBorderColorProperty); }
            set { SetValue(MouseOverBorderColorProperty, value); }
        }

        public bool UseLongClickToStartEdition
        {
            get { return (bool)GetValue(UseLongClickToStartEditionProperty); }
            set { SetValue(UseLongClickToStartEditionProperty, value); }
        }
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        private static void HandleIsEditingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var c = (EditablePopupTextBlock)o;
            var wasEditing = (bool)e.OldValue;
            var isEditing = (bool)e.NewValue;

            if (wasEditing == isEditing || c._textBoxPart == null)
            {
                // old value == new value
                // or
                // control is not yet fully initialized 
                // so just ignore
                return;
            }

            if (isEditing)
            {
                // textblock was in view mode before
                // and is now changed to edit mode
                // so focus the textbox and 
                // open the popup
                c._originalText = c.Text ?? string.Empty;
                // The popup is optional; without one the text box is still selected and focused.
                if (c._popupPart != null)
                {
                    c._popupPart.IsOpen = true;
                }

                // Selecting all before focusing means the first typed key replaces the whole text.
                c._textBoxPart.SelectAll();
                c._textBoxPart.Focus();
            }
            else
            {
                // popup is closed automatically
                // and changes to textblock are 
                // saved automatically by binding
                // so we only drop the text to restore
                c._originalText = null;
            }
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public Style TextBlockStyle
        {
            get { return (Style)GetValue(TextBlockStyleProperty); }
            set { SetValue(TextBlockStyleProperty, value); }
        }
        public Style TextBoxStyle
        {
            get { return (Style)GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }
    }
}
