/*
 * Supplies the layout pieces the editor composes. StretchPanel lays all children over its whole
 * area. FastCanvas lets children take their natural size at the origin while reporting no size of
 * its own. FastPresenter hosts a single element as its only visual child. PropertiesPane adds an
 * Orientation value to an items control.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// A panel that gives every child its whole size.
    /// </summary>
    public sealed class StretchPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            var size = new Size();
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
                // Width and height are maxima taken separately: children of 100x20 and 40x60 give
                // 100x60, and no children give 0x0.
                size.Width = System.Math.Max(size.Width, child.DesiredSize.Width);
                size.Height = System.Math.Max(size.Height, child.DesiredSize.Height);
            }
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
                child.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }

    /// <summary>
    /// A panel that leaves every child at its own size at the origin (children place themselves
    /// by their RenderTransform).
    /// </summary>
    public sealed class FastCanvas : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            // Children are measured with unlimited space so each reports its natural size. The
            // panel reports zero, so adding or resizing children never changes its own desired
            // size.
            var infinite = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in InternalChildren)
                child.Measure(infinite);
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
                child.Arrange(new Rect(child.DesiredSize));
            return finalSize;
        }
    }

    /// <summary>
    /// Shows one element (Content) at its own size.
    /// </summary>
    public sealed class FastPresenter : FrameworkElement
    {
        private FrameworkElement _content;

        public FrameworkElement Content
        {
            get { return _content; }
            set
            {
                if (_content == value)
                    return;
                if (_content != null)
                    RemoveVisualChild(_content);
                _content = value;
                if (value != null)
                {
                    // A visual can have only one visual parent, so an element still held by
                    // another FastPresenter is released from there before AddVisualChild. A parent
                    // of any other type is not detached.
                    var parent = System.Windows.Media.VisualTreeHelper.GetParent(value) as FastPresenter;
                    if (parent != null)
                        parent.Content = null;
                    AddVisualChild(value);
                }
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return _content == null ? 0 : 1; }
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            // The index is not checked; VisualChildrenCount is at most 1, so only index 0 is
            // requested.
            return _content;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (_content == null)
                return new Size();
            _content.Measure(availableSize);
            return _content.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_content != null)
                _content.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}

namespace Telranix.MediaExpert.Editor.Controls
{
    /// <summary>
    /// The pane that lists the property editors; they follow its Orientation.
    /// </summary>
    public class PropertiesPane : ItemsControl
    {
        /// <summary>
        /// The pane only stores this value; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = StackPanel.OrientationProperty.AddOwner(typeof(PropertiesPane));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }
}
