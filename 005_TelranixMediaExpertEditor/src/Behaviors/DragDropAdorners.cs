/*
 * Two adorners for drag and drop over an items control: DragAdorner shows the dragged data through
 * its template at an offset that the caller keeps updating, and DropAdorner marks the drop target
 * with a 2-unit line along one edge or a frame. Each adds itself to the layer it is given as soon
 * as it is built, and its Dispose removes it from that same layer, so the caller must dispose it
 * to stop showing it. Neither takes hit tests, so the pointer still reaches the elements
 * underneath while dragging.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor.Behaviors
{
    /// <summary>
    /// Shows the dragged item (through the data template) following the mouse, in the adorner
    /// layer of the items control it is dragged over.
    /// </summary>
    internal sealed class DragAdorner : System.Windows.Documents.Adorner, IDisposable
    {
        private readonly ContentPresenter _presenter;
        private readonly System.Windows.Documents.AdornerLayer _layer;
        private Point _position;

        /// <summary>
        /// Nothing is drawn at the mouse until UpdatePosition is called; before that the offset is
        /// (0, 0).
        /// </summary>
        public DragAdorner(object data, DataTemplate template, UIElement adornedElement, System.Windows.Documents.AdornerLayer layer, double opacity)
            : base(adornedElement)
        {
            _layer = layer;
            _presenter = new ContentPresenter { Content = data, ContentTemplate = template, Opacity = opacity };
            IsHitTestVisible = false;
            // The presenter is this adorner's only visual child, and VisualChildrenCount and
            // GetVisualChild below report it; without this call it would not be part of the visual
            // tree.
            AddVisualChild(_presenter);
            layer.Add(this);
        }

        /// <summary>
        /// Update makes the layer ask GetDesiredTransform again, which is how the new offset takes
        /// effect.
        /// </summary>
        public void UpdatePosition(double left, double top)
        {
            _position = new Point(left, top);
            _layer.Update(AdornedElement);
        }

        /// <summary>
        /// The translation comes after the base placement over the adorned element, so the offset
        /// is applied in the layer's units. For example, UpdatePosition(10, 20) draws the template
        /// 10 right of and 20 below where the adorned element's top-left corner is placed.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var group = new GeneralTransformGroup();
            group.Children.Add(base.GetDesiredTransform(transform));
            group.Children.Add(new TranslateTransform(_position.X, _position.Y));
            return group;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// There is only one child, so index is not checked.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _presenter;
        }

        /// <summary>
        /// The adorner takes the size the template asks for within the constraint.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            _presenter.Measure(constraint);
            return _presenter.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _presenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        public void Dispose()
        {
            _layer.Remove(this);
        }
    }

    /// <summary>
    /// Draws the insertion line (or the group frame) on the item container the drop goes to.
    /// </summary>
    internal sealed class DropAdorner : System.Windows.Documents.Adorner, IDisposable
    {
        private readonly System.Windows.Documents.AdornerLayer _layer;
        private readonly bool _isHorizontal;
        private readonly Pen _pen;

        /// <summary>
        /// If stroke is null, the pen falls back to black.
        /// </summary>
        public DropAdorner(DropPosition dropPosition, bool isHorizontal, UIElement container, System.Windows.Documents.AdornerLayer layer, Brush stroke)
            : base(container)
        {
            DropPosition = dropPosition;
            _isHorizontal = isHorizontal;
            _layer = layer;
            _pen = new Pen(stroke ?? Brushes.Black, 2);
            IsHitTestVisible = false;
            layer.Add(this);
        }

        public DropPosition DropPosition { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = AdornedElement.RenderSize;
            // Group frames the whole container. Before draws on the leading edge: the left edge
            // when horizontal, the top edge otherwise. Every other value draws on the trailing
            // edge; for example, a horizontal 80×30 container gets the line from (80,0) to
            // (80,30).
            switch (DropPosition)
            {
                case DropPosition.Group:
                    drawingContext.DrawRectangle(null, _pen, new Rect(size));
                    break;
                case DropPosition.Before:
                    if (_isHorizontal)
                        drawingContext.DrawLine(_pen, new Point(0, 0), new Point(0, size.Height));
                    else
                        drawingContext.DrawLine(_pen, new Point(0, 0), new Point(size.Width, 0));
                    break;
                default:
                    if (_isHorizontal)
                        drawingContext.DrawLine(_pen, new Point(size.Width, 0), new Point(size.Width, size.Height));
                    else
                        drawingContext.DrawLine(_pen, new Point(0, size.Height), new Point(size.Width, size.Height));
                    break;
            }
        }

        public void Dispose()
        {
            _layer.Remove(this);
        }
    }
}
