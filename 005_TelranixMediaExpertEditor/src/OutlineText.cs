/*
 * Draws a string as a vector outline that can be filled and stroked, and lets the user type into
 * it in place. Changing the text or any of the five font properties runs one shared callback,
 * which rebuilds a frozen geometry from a FormattedText and stores it in TextGeometry. Measuring
 * and rendering read only that geometry. Setting IsEditing to true schedules keyboard focus; typed
 * characters are appended, Backspace, Enter and Escape are handled as keys, and losing focus
 * switches editing off.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Text drawn as a geometry (TextGeometry), filled and stroked like a shape. While IsEditing it takes
    /// the keyboard: typing adds to the text, Backspace removes the last character, Enter or Escape (or
    /// leaving it) ends the editing.
    /// </summary>
    public sealed class OutlineText : FrameworkElement
    {
        /// <summary>
        /// Defaults to empty, so until Text or a font property changes, the callback has not run
        /// and TextGeometry keeps its Geometry.Empty default, which measures as zero size.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(OutlineText), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsMeasure, HandleTextChanged));

        /// <summary>
        /// The font properties reuse TextElement's identifiers with metadata for this type: Arial,
        /// 48 and normal style, weight and stretch by default. Each change rebuilds the geometry
        /// through the same callback that Text uses.
        /// </summary>
        public static readonly DependencyProperty FontFamilyProperty = System.Windows.Documents.TextElement.FontFamilyProperty.AddOwner(typeof(OutlineText), new FrameworkPropertyMetadata(new FontFamily("Arial"), FrameworkPropertyMetadataOptions.AffectsMeasure, HandleTextChanged));

        public static readonly DependencyProperty FontSizeProperty = System.Windows.Documents.TextElement.FontSizeProperty.AddOwner(typeof(OutlineText), new FrameworkPropertyMetadata(48.0, FrameworkPropertyMetadataOptions.AffectsMeasure, HandleTextChanged));

        public static readonly DependencyProperty FontStyleProperty = System.Windows.Documents.TextElement.FontStyleProperty.AddOwner(typeof(OutlineText), new FrameworkPropertyMetadata(FontStyles.Normal, FrameworkPropertyMetadataOptions.AffectsMeasure, HandleTextChanged));

        public static readonly DependencyProperty FontWeightProperty = System.Windows.Documents.TextElement.FontWeightProperty.AddOwner(typeof(OutlineText), new FrameworkPropertyMetadata(FontWeights.Normal, FrameworkPropertyMetadataOptions.AffectsMeasure, HandleTextChanged));

        public static readonly DependencyProperty FontStretchProperty = System.Windows.Documents.TextElement.FontStretchProperty.AddOwner(typeof(OutlineText), new FrameworkPropertyMetadata(FontStretches.Normal, FrameworkPropertyMetadataOptions.AffectsMeasure, HandleTextChanged));

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(OutlineText), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Null by default, in which case OnRender draws no outline and StrokeThickness has no
        /// effect.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(OutlineText), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(OutlineText), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Written only by HandleTextChanged through SetValue, because the CLR wrapper has no
        /// setter. Its metadata has no layout flags, so layout is invalidated by the source
        /// properties' AffectsMeasure instead.
        /// </summary>
        public static readonly DependencyProperty TextGeometryProperty = DependencyProperty.Register("TextGeometry", typeof(Geometry), typeof(OutlineText), new UIPropertyMetadata(Geometry.Empty));

        /// <summary>
        /// True while the text is typed in place (manipulation handles are then off).
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(OutlineText), new UIPropertyMetadata(false, HandleIsEditingChanged));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        public FontStretch FontStretch
        {
            get { return (FontStretch)GetValue(FontStretchProperty); }
            set { SetValue(FontStretchProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public Geometry TextGeometry
        {
            get { return (Geometry)GetValue(TextGeometryProperty); }
        }

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // The size runs from the origin to the right and bottom edges of the outline, so blank
            // space to the left of and above the glyphs counts, and availableSize is ignored. For
            // example, bounds from (2, 10) to (120, 58) give 120 by 58, and empty bounds give 0 by
            // 0.
            var bounds = TextGeometry.Bounds;
            return bounds.IsEmpty ? new Size() : new Size(bounds.Right, bounds.Bottom);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var stroke = Stroke;
            // A new Pen is built on each render from the current Stroke and StrokeThickness, and
            // the fill and the outline share one geometry.
            drawingContext.DrawGeometry(Fill, stroke == null ? null : new Pen(stroke, StrokeThickness), TextGeometry);
        }

        static OutlineText()
        {
            // Focusable must be true for the Keyboard.Focus call to succeed and for key and text
            // input to reach this element.
            FocusableProperty.OverrideMetadata(typeof(OutlineText), new FrameworkPropertyMetadata(true));
        }

        private static void HandleIsEditingChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Only the switch to true acts here; switching editing off leaves keyboard focus where
            // it is.
            var text = (OutlineText)o;
            // Deferred, as a text just added to the document is not shown yet.
            if ((bool)e.NewValue)
                text.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Action(() => Keyboard.Focus(text)));
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // Control characters, which is how Enter, Backspace and Escape arrive as text, are
            // left to OnKeyDown. Only printable input is appended, and only while editing.
            if (!IsEditing || string.IsNullOrEmpty(e.Text) || char.IsControl(e.Text[0]))
                return;
            Text += e.Text;
            e.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!IsEditing)
                return;
            // Backspace drops the final character. With empty text it falls through to the return
            // and stays unhandled, as do all keys other than Backspace, Enter and Escape, so those
            // keep routing.
            if (e.Key == Key.Back && !string.IsNullOrEmpty(Text))
                Text = Text.Substring(0, Text.Length - 1);
            else if (e.Key == Key.Enter || e.Key == Key.Escape)
                IsEditing = false;
            else
                return;
            e.Handled = true;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Any loss of focus ends editing. When editing was already off, this sets the same
            // value and no change callback runs.
            IsEditing = false;
        }

        private static void HandleTextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var text = (OutlineText)o;
            // A null Text is drawn as empty. The brush here is never used for drawing, since only
            // the outline is kept; Fill and Stroke colour it in OnRender.
            var formatted = new FormattedText(text.Text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                              new Typeface(text.FontFamily, text.FontStyle, text.FontWeight, text.FontStretch),
                                              text.FontSize, Brushes.Black);
            // Built with its origin at (0, 0), which is the point MeasureOverride measures from.
            var geometry = formatted.BuildGeometry(new Point());
            // Freezing makes the geometry unmodifiable and drops its change tracking.
            geometry.Freeze();
            text.SetValue(TextGeometryProperty, geometry);
        }
    }
}
