/*
 * Provides panels for a Lister and a millimetre length editor. VirtualizingFilePanel runs one
 * Layout walk for both measure and arrange, so the two passes place the children by the same
 * rules, with the arrange pass using the final width. PreciseLengthBox hosts a single TextBox as
 * its only visual child. It rewrites the text on every value change and parses it back into Value
 * when Enter is pressed or focus is lost.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telranix.Controls
{
    /// <summary>
    /// Lays the entries of a <see cref="Lister"/> out in <see cref="UniformGrid.Columns"/> columns.
    /// </summary>
    public class FilePanel : UniformGrid
    {
    }

    /// <summary>
    /// Lays the entries of a <see cref="Lister"/> out as tiles of ItemWidth x ItemHeight in rows; a directory takes a
    /// row of its own, DirectoryHeight high.
    /// </summary>
    public class VirtualizingFilePanel : Panel
    {
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register("ItemWidth", typeof(double), typeof(VirtualizingFilePanel),
            new FrameworkPropertyMetadata(75.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register("ItemHeight", typeof(double), typeof(VirtualizingFilePanel),
            new FrameworkPropertyMetadata(75.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty DirectoryHeightProperty = DependencyProperty.Register("DirectoryHeight", typeof(double), typeof(VirtualizingFilePanel),
            new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double ItemWidth { get { return (double)GetValue(ItemWidthProperty); } set { SetValue(ItemWidthProperty, value); } }
        public double ItemHeight { get { return (double)GetValue(ItemHeightProperty); } set { SetValue(ItemHeightProperty, value); } }
        public double DirectoryHeight { get { return (double)GetValue(DirectoryHeightProperty); } set { SetValue(DirectoryHeightProperty, value); } }

        protected override Size MeasureOverride(Size availableSize)
        {
            return Layout(availableSize.Width, true);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arrange repeats the walk with the final width, which can differ from the measured
            // one, so rows may wrap differently than during measure.
            Layout(finalSize.Width, false);
            return finalSize;
        }

        private Size Layout(double width, bool measure)
        {
            // An unbounded width, as inside a horizontal scroller, is treated as one row wide
            // enough for every child: 4 children at 75 give 300.
            if (double.IsInfinity(width) || double.IsNaN(width))
                width = ItemWidth * Math.Max(1, InternalChildren.Count);
            double x = 0, y = 0, used = 0;
            foreach (UIElement child in InternalChildren)
            {
                FrameworkElement element = child as FrameworkElement;
                Rect rect;
                if (element != null && element.DataContext is IListerDirectory)
                {
                    // A directory first closes a row that already holds tiles, then spans the full
                    // width.
                    if (x > 0) { x = 0; y += ItemHeight; }
                    rect = new Rect(0, y, width, DirectoryHeight);
                    y += DirectoryHeight;
                }
                else
                {
                    // Wraps when the next tile would overflow, but x > 0 still puts one tile in
                    // each row when the width is below ItemWidth. For example, with width 200 and
                    // ItemWidth 75, tiles go at 0 and 75, and the third (150 to 225) moves to a
                    // new row.
                    if (x > 0 && x + ItemWidth > width) { x = 0; y += ItemHeight; }
                    rect = new Rect(x, y, ItemWidth, ItemHeight);
                    x += ItemWidth;
                }
                // A directory's rectangle ends at the full width, so any directory makes the
                // reported width the whole available width.
                used = Math.Max(used, rect.Right);
                if (measure)
                    child.Measure(rect.Size);
                else
                    child.Arrange(rect);
            }
            // An unfinished row has not yet been added to y. For example, three 75-pixel tiles in
            // width 200 end with y = 75 and x = 75, so the height is 150.
            return new Size(used, x > 0 ? y + ItemHeight : y);
        }
    }

    /// <summary>
    /// Edits a length held in pixels (1/96 inch), shown and typed in millimetres, kept between Minimum and Maximum.
    /// </summary>
    public class PreciseLengthBox : RangeBase
    {
        private readonly TextBox _text = new TextBox();

        public PreciseLengthBox()
        {
            // RangeBase's default Maximum is 1, which would clamp any pixel length, so the limit
            // is lifted here.
            Maximum = double.MaxValue;
            // Together with the overridden VisualChildrenCount and GetVisualChild, this makes the
            // text box render and receive input as the control's only child.
            AddVisualChild(_text);
            _text.LostFocus += (s, e) => Commit();
            _text.KeyDown += (s, e) => { if (e.Key == System.Windows.Input.Key.Enter) Commit(); };
            Show();
        }

        protected override int VisualChildrenCount { get { return 1; } }

        protected override Visual GetVisualChild(int index)
        {
            return _text;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _text.Measure(constraint);
            return _text.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _text.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            Show();
        }

        private void Show()
        {
            // At 96 pixels and 25.4 millimetres per inch, a Value of 96 shows as "25.4 mm" and 100
            // as "26.5 mm" (one decimal, current culture).
            _text.Text = (Value * 25.4 / 96.0).ToString("0.0", System.Globalization.CultureInfo.CurrentCulture) + " mm";
        }

        private void Commit()
        {
            double mm;
            // The unit is stripped before parsing in the current culture. Unparseable text leaves
            // Value alone, and Show then restores the last valid text; RangeBase keeps a parsed
            // value within Minimum and Maximum.
            if (double.TryParse(_text.Text.Replace("mm", "").Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out mm))
                Value = mm * 96.0 / 25.4;
            Show();
        }
    }
}
