/*
 * Provides a templated WPF control that shows text and switches into an in-place TextBox editor.
 * Editing starts from F2, a click, or gaining keyboard focus, and IsEditing shows or hides the
 * template's TextBox part, taking a snapshot of the text on entry. Return, or losing focus,
 * applies the edit by executing ApplyChangesCommand with the edited text. Escape, or losing focus
 * while CancelOnLostFocus is set, restores the snapshot instead. A separate multiple-values state
 * swaps Tag to a resource text and back to the Tag captured when the template was applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telranix.MediaExpert.Browser.Properties;
using System.Windows.Threading;

namespace Telranix.MediaExpert.Browser.Controls
{
    /// <summary>
    /// The template should supply a TextBox named TextBoxPart; without it the IsEditing callback
    /// returns early, so the editor never shows.
    /// </summary>
    [TemplatePart(Name = TextBoxPartName, Type = typeof(TextBox))]
    [StyleTypedProperty(Property = "TextBoxStyle", StyleTargetType = typeof(TextBox))]
    [StyleTypedProperty(Property = "TextBlockStyle", StyleTargetType = typeof(TextBlock))]
    public class EditableTextBlock : Control
    {
        #region Fields

        private const string TextBoxPartName = "TextBoxPart";

        /// <summary>
        /// Text captured when editing starts and after each apply; UndoTextChange restores Text
        /// from it.
        /// </summary>
        private string _originalText;
        private TextBox _textBoxPart;

        /// <summary>
        /// Tag as it stood when the template was applied; it is restored when the multiple-values
        /// state ends, overwriting any Tag set in between.
        /// </summary>
        private object _tagBackupValue;

        /// <summary>
        /// Static initializers run in textual order, so this must stay above
        /// MultipleValueStateTextProperty, which uses it as its default value.
        /// </summary>
        public static readonly string MultipleValuesDefaultText = Properties.Resources.MultipleValues;

        #endregion Fields

        #region Static constructor

        /// <summary>
        /// Points the default style key at this type, so the theme style for EditableTextBlock,
        /// which holds its template, is applied.
        /// </summary>
        static EditableTextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditableTextBlock),
                                                     new FrameworkPropertyMetadata(typeof(EditableTextBlock)));
        }

        #endregion Static constructor

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textBoxPart = GetTemplateChild(TextBoxPartName) as TextBox;

            _tagBackupValue = Tag;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.Key)
            {
                // F2 only starts editing and leaves the key unhandled.
                case Key.F2:
                    IsEditing = true;
                    break;
                case Key.Escape:
                    // Editing ends and, if it was active, the original text is restored; marking
                    // the key handled keeps Escape from reaching other handlers.
                    if (IsEditing)
                    { UndoTextChange(); }
                    IsEditing = false;
                    e.Handled = true;
                    break;
                // Return applies before editing ends, so the command sees the edited text; unlike
                // Escape, the key is left unhandled.
                case Key.Return:
                    if (IsEditing)
                    { ApplyChanges(); }
                    IsEditing = false;
                    break;
            }
        }

        #region Apply

        protected void ApplyChanges()
        {
            // The edited text is read first because the optional undo below resets Text. For
            // example, with original "A" edited to "B" and UndoTextChangeOnApply set, Text shows
            // "A" again but the command still receives "B".
            string text = Text;
            if (UndoTextChangeOnApply)
            { UndoTextChange(); }

            if (ApplyChangesCommand != null)
            {
                ApplyChangesCommand.Execute(text);
            }

            // The applied text becomes the new undo point, so a later Escape returns to "B" rather
            // than "A".
            _originalText = text;
        }

        #endregion Apply

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // Leaving the control always ends editing; undo or apply runs only if editing was
            // active, chosen by CancelOnLostFocus.
            if ((bool)e.NewValue == false)
            {
                if (CancelOnLostFocus)
                {
                    if (IsEditing)
                    { UndoTextChange(); }
                    IsEditing = false;
                }
                else
                {
                    if (IsEditing)
                    { ApplyChanges(); }
                    IsEditing = false;
                }
            }
            else
            {
                // Focus gained while the left button is still down does not start editing, leaving
                // a click in progress to OnMouseLeftButtonDown.
                if (Mouse.LeftButton == MouseButtonState.Released)
                { IsEditing = true; }
            }
        }

        protected void UndoTextChange()
        {
            Text = _originalText;
        }

        /// <summary>
        /// With UseLongClickToStartEdition set, a click on an unfocused control only queues Focus()
        /// at Loaded priority. Editing then starts from the focus handler only if the button is
        /// released by that time; otherwise the next click on the now focused control starts it.
        /// When the option is off or the control already has focus, the click starts editing and is
        /// marked handled.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // A click already handled further along the route is left alone.
            if (e.Handled) return;

            if (UseLongClickToStartEdition && !IsFocused && !IsKeyboardFocused && !IsKeyboardFocusWithin)
            {
                Action focusAction = () => { Focus(); };
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, focusAction);
            }
            else
            {
                e.Handled = true;
                IsEditing = true;
            }
        }
        #endregion Methods

        #region DependencyProperty Accessors and Handlers

        #region UpdateSourceOnChange

        public static readonly DependencyProperty UpdateSourceOnChangeProperty =
            DependencyProperty.Register("UpdateSourceOnChange", typeof(bool), typeof(EditableTextBlock),
                                        new UIPropertyMetadata(false));

        public bool UpdateSourceOnChange
        {
            get { return (bool)GetValue(UpdateSourceOnChangeProperty); }
            set { SetValue(UpdateSourceOnChangeProperty, value); }
        }

        #endregion UpdateSourceOnChange

        #region MouseOverBorderColor

        public static readonly DependencyProperty MouseOverBorderColorProperty =
            DependencyProperty.Register("MouseOverBorderColor", typeof(Brush), typeof(EditableTextBlock),
                                        new UIPropertyMetadata(Brushes.Transparent));

        public Brush MouseOverBorderColor
        {
            get { return (Brush)GetValue(MouseOverBorderColorProperty); }
            set { SetValue(MouseOverBorderColorProperty, value); }
        }

        #endregion MouseOverBorderColor

        #region SelectionBrush

        public static readonly DependencyProperty SelectionBrushProperty =
            DependencyProperty.Register("SelectionBrush", typeof(Brush), typeof(EditableTextBlock),
                                        new UIPropertyMetadata(SystemColors.HighlightTextBrush));

        public Brush SelectionBrush
        {
            get { return (Brush)GetValue(SelectionBrushProperty); }
            set { SetValue(SelectionBrushProperty, value); }
        }
        #endregion SelectionBrush

        #region UseLongClickToStartEdition

        /// <summary>
        /// Defaults to true, so by default a first click on an unfocused control only focuses it.
        /// </summary>
        public static readonly DependencyProperty UseLongClickToStartEditionProperty =
            DependencyProperty.Register("UseLongClickToStartEdition", typeof(bool), typeof(EditableTextBlock),
                                        new UIPropertyMetadata(true));

        public bool UseLongClickToStartEdition
        {
            get { return (bool)GetValue(UseLongClickToStartEditionProperty); }
            set { SetValue(UseLongClickToStartEditionProperty, value); }
        }

        #endregion UseLongClickToStartEdition

        #region IsEditing

        /// <summary>
        /// Binds two-way by default, so a bound source sees editing start and stop from keys,
        /// clicks and focus.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty =
            DependencyProperty.Register("IsEditing", typeof(bool), typeof(EditableTextBlock),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, HandleIsEditingChanged));

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        private static void HandleIsEditingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            EditableTextBlock textBlock = (EditableTextBlock)o;

            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;

            // no changes? no need to update
            if (oldValue == newValue) return;
            // Before the template is applied only the property value changes: no snapshot is taken
            // and nothing is shown.
            if (textBlock._textBoxPart == null) return;

            if (newValue)
            {
                // Snapshot used by Escape and cancel-on-lost-focus; it is taken only on a real
                // false-to-true change.
                textBlock._originalText = textBlock.Text;

                textBlock._textBoxPart.Visibility = Visibility.Visible;
                textBlock._textBoxPart.SelectAll();
                // If focus was outside, this raises the focus-within handler, which at most sets
                // IsEditing to true again, a no-op.
                textBlock._textBoxPart.Focus();
            }
            else
            {
                // Only hides the editor, so undo or apply has to run before IsEditing is cleared,
                // as the key and focus handlers do.
                textBlock._textBoxPart.Visibility = Visibility.Collapsed;
            }
        }

        #endregion IsEditing

        #region CancelOnLostFocus

        /// <summary>
        /// False by default, so losing focus applies the edit.
        /// </summary>
        public static readonly DependencyProperty CancelOnLostFocusProperty =
            DependencyProperty.Register("CancelOnLostFocus", typeof(bool), typeof(EditableTextBlock),
                                        new UIPropertyMetadata(false));

        public bool CancelOnLostFocus
        {
            get { return (bool)GetValue(CancelOnLostFocusProperty); }
            set { SetValue(CancelOnLostFocusProperty, value); }
        }

        #endregion CancelOnLostFocus

        #region UndoTextChangeOnApply

        /// <summary>
        /// When true, ApplyChanges reverts the displayed Text to the snapshot while still passing
        /// the edited text to ApplyChangesCommand.
        /// </summary>
        public static readonly DependencyProperty UndoTextChangeOnApplyProperty =
            DependencyProperty.Register("UndoTextChangeOnApply", typeof(bool), typeof(EditableTextBlock),
                                        new UIPropertyMetadata(false));

        public bool UndoTextChangeOnApply
        {
            get { return (bool)GetValue(UndoTextChangeOnApplyProperty); }
            set { SetValue(UndoTextChangeOnApplyProperty, value); }
        }

        #endregion UndoTextChangeOnApply

        #region Text

        /// <summary>
        /// Assignments from UndoTextChange flow back to a two-way bound source.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBlock),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion Text

        #region TextWrapping

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(EditableTextBlock),
                                        new UIPropertyMetadata(TextWrapping.Wrap));

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        #endregion TextWrapping

        #region ApplyChangesCommand

        /// <summary>
        /// Receives the edited string as its parameter; ApplyChanges calls Execute without
        /// consulting CanExecute first.
        /// </summary>
        public static readonly DependencyProperty ApplyChangesCommandProperty =
            DependencyProperty.Register("ApplyChangesCommand", typeof(ICommand), typeof(EditableTextBlock),
                                        new UIPropertyMetadata(null));

        public ICommand ApplyChangesCommand
        {
            get { return (ICommand)GetValue(ApplyChangesCommandProperty); }
            set { SetValue(ApplyChangesCommandProperty, value); }
        }

        #endregion ApplyChangesCommand

        #region TextBlockStyle

        public static readonly DependencyProperty TextBlockStyleProperty =
            DependencyProperty.Register("TextBlockStyle", typeof(Style), typeof(EditableTextBlock),
                                        new UIPropertyMetadata());

        public Style TextBlockStyle
        {
            get { return (Style)GetValue(TextBlockStyleProperty); }
            set { SetValue(TextBlockStyleProperty, value); }
        }

        #endregion TextBlockStyle

        #region TextBoxStyle

        public static readonly DependencyProperty TextBoxStyleProperty =
           DependencyProperty.Register("TextBoxStyle", typeof(Style), typeof(EditableTextBlock),
                                       new UIPropertyMetadata());

        public Style TextBoxStyle
        {
            get { return (Style)GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }

        #endregion TextBoxStyle

        #region IsInMultipleValueState

        public static readonly DependencyProperty IsInMultipleValueStateProperty =
            DependencyProperty.Register("IsInMultipleValueState", typeof(bool), typeof(EditableTextBlock),
                                        new UIPropertyMetadata(false, OnIsInMultipleValueStateChanged));

        public bool IsInMultipleValueState
        {
            get { return (bool)GetValue(IsInMultipleValueStateProperty); }
            set { SetValue(IsInMultipleValueStateProperty, value); }
        }

        /// <summary>
        /// Swaps Tag between the shared multiple-values text and the backup taken in
        /// OnApplyTemplate.
        /// </summary>
        private static void OnIsInMultipleValueStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditableTextBlock textBlock = (EditableTextBlock)d;
            bool newValue = (bool)e.NewValue;
            bool oldValue = (bool)e.OldValue;
            if (newValue == oldValue) return;

            // For example, if Tag was "Title" at template time, true sets Tag to
            // MultipleValuesDefaultText and false puts "Title" back.
            textBlock.Tag = newValue ? MultipleValuesDefaultText : textBlock._tagBackupValue;
        }

        #endregion IsInMultipleValueState

        #region MultipleValueStateText

        /// <summary>
        /// Defaults to the resource text read when the type was initialized.
        /// </summary>
        public static readonly DependencyProperty MultipleValueStateTextProperty =
            DependencyProperty.Register("MultipleValueStateText", typeof(string), typeof(EditableTextBlock),
                                        new UIPropertyMetadata(MultipleValuesDefaultText));

        public string MultipleValueStateText
        {
            get { return (string)GetValue(MultipleValueStateTextProperty); }
            set { SetValue(MultipleValueStateTextProperty, value); }
        }
        #endregion MultipleValueStateText

        #endregion DependencyProperty Accessors and Handlers
    }
}
