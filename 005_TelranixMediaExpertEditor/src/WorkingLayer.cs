using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Represents a transformable and visible layer of the document.
    /// </summary>
    internal sealed class WorkingLayer
    {
        private readonly Canvas _canvasClipper;
        private readonly FastPresenter _fastPresenter;
        private readonly WorkingLayerPresenter _presenter;
        private FrameworkElement _input;
        private Transform _inverseTransform;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkingLayer" /> class.
        /// </summary>
        internal WorkingLayer()
        {
            // The canvas is nested in a clipping canvas so that drawn elements outside the input's
            // bounds are not rendered.
            this.Canvas = new WorkingLayerCanvas(this);
            _canvasClipper = new Canvas
                                 {
                                     ClipToBounds = true,
                                     Children = 
                                         {
                                             this.Canvas
                                         }
                                 };
            _fastPresenter = new FastPresenter
                                 {
                                     Content = _canvasClipper
                                 };
            // Identity until UpdateTransform runs, so UpdateSize sizes the canvas to the input
            // size unchanged.
            _inverseTransform = Transform.Identity;
            _presenter = new WorkingLayerPresenter(_fastPresenter);
        }

        /// <summary>
        /// Gets a value indicating whether the layer is visible or not.
        /// </summary>
        internal bool IsVisible
        {
            get
            {
                // Visibility is opacity-based, so a hidden layer still takes part in layout and
                // hit testing.
                return _fastPresenter.Opacity == 1;
            }
            set
            {
                _fastPresenter.Opacity = value ? 1D : 0D;
            }
        }

        /// <summary>
        /// Gets the drawing canvas.
        /// </summary>
        internal WorkingLayerCanvas Canvas
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets or sets the input element.
        /// </summary>
        internal FrameworkElement Input
        {
            get
            {
                return _input;
            }
            set
            {
                if (_input == value)
                {
                    return;
                }
                
                // The old input is unhooked before the new one is attached, so a replaced element
                // never keeps resizing this layer.
                if (_input != null)
                {
                    _input.SizeChanged -= HandleSizeChanged;
                    _presenter.Child = null;
                }
                if (value != null)
                {
                    _presenter.Child = value;
                    value.SizeChanged += HandleSizeChanged;
                    // Sizes immediately because SizeChanged only fires on later changes, not for
                    // the current size.
                    UpdateSize(value.RenderSize);
                }

                _input = value;
            }
        }

        /// <summary>
        /// Gets the layer transformed visual.
        /// </summary>
        internal FrameworkElement Output
        {
            get
            {
                return _presenter;
            }
        }

        internal FrameworkElement CanvasRoot
        {
            get
            {
                return _canvasClipper;
            }
        }

        /// <summary>
        /// Gets the transformation from the working layer root to the document root.
        /// </summary>
        /// <returns>
        /// The transformation from the working layer root to the document root.
        /// </returns>
        internal Transform GetTransform()
        {
            // Assumes the canvas and the input share a visual tree; the cast expects a Transform
            // result from TransformToVisual.
            return (Transform)Canvas.TransformToVisual(_input);
        }

        /// <summary>
        /// Handles SizeChanged from input.
        /// </summary>
        /// <param name="sender">
        /// The input.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateSize(e.NewSize);
        }

        /// <summary>
        /// Changes the given element's transform matrix to position it at its 
        /// current position plus a specified translation vector.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <param name="translate">
        /// The translation vector.
        /// </param>
        internal void TransformElement(FrameworkElement element, Point translate)
        {
            // The element needs a valid RenderSize before its origin offset is computed below.
            element.EnsureArrangeInfinity();

            Matrix matrix = GetTransform().Value;
            Point origin = element.RenderTransformOrigin;
            Size size = element.RenderSize;
            // Converts the relative RenderTransformOrigin into pixels, e.g. origin (0.5, 0.5) on
            // 200x100 gives (100, 50).
            size.Width *= origin.X;
            size.Height *= origin.Y;
            // Shifting by the origin before and back after keeps the layer transform centred on
            // the element's own origin while adding the translation.
            matrix.TranslatePrepend(translate.X + size.Width, translate.Y + size.Height);
            matrix.Translate(-size.Width, -size.Height);
            var transform = new MatrixTransform(matrix);
            transform.Freeze();
            element.RenderTransform = transform;
        }

        /// <summary>
        /// Changes the given element's visual transform matrix to position it at its current position plus a specified translation vector.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <param name="translate">
        /// The translation vector.
        /// </param>
        internal void TransformElement(Element element, Point translate)
        {
            TransformElement(element.Output, translate);
        }

        /// <summary>
        /// Updates the element container size.
        /// </summary>
        /// <param name="newSize">
        /// The new size.
        /// </param>
        private void UpdateSize(Size newSize)
        {
            _canvasClipper.Width = newSize.Width;
            _canvasClipper.Height = newSize.Height;

            // The canvas lives in document space, so its size is the input bounds mapped through
            // the inverse transform; at 2x zoom a 400x300 input gives a 200x150 canvas.
            Rect invertedRect = _inverseTransform.TransformBounds(new Rect(newSize));
            Canvas.Width = invertedRect.Width;
            Canvas.Height = invertedRect.Height;
            Canvas.EnsureArrangeInfinity();
        }

        /// <summary>
        /// Updates the container transformation.
        /// </summary>
        /// <param name="document">
        /// The document is being edited.
        /// </param>
        internal void UpdateTransform(Document document)
        {
            // Arrange first so TransformToVisual reflects the presenter's current layout.
            _presenter.EnsureArrangeInfinity();
            var invertedTransform = (Transform)document.Output.TransformToVisual(_presenter);
            // A non-invertible transform yields a null Inverse; identity is used instead so sizing
            // still works.
            _inverseTransform = (Transform)invertedTransform.Inverse ?? Transform.Identity;

            Size size = _input != null ? _input.RenderSize : default(Size);
            Rect invertedRect = _inverseTransform.TransformBounds(new Rect(size));
            Matrix matrix = invertedTransform.Value;
            // Prepending the inverted bounds' offset aligns the canvas's top-left with the visible
            // input area.
            matrix.TranslatePrepend(invertedRect.X, invertedRect.Y);
            Canvas.RenderTransform = new MatrixTransform(matrix);

            if (_input == null)
            {
                // Without input there are no bounds to offset by, so the plain transform replaces
                // the one just set.
                Canvas.RenderTransform = invertedTransform;
                Canvas.EnsureArrangeInfinity();
                return;
            }

            UpdateSize(_input.RenderSize);
        }

        /// <summary>
        /// Represents the working layer's top visual.
        /// </summary>
        private sealed class WorkingLayerPresenter : FrameworkElement
        {
            private readonly FrameworkElement _canvas;
            private FrameworkElement _child;
            private int _childCount;

            /// <summary>
            /// Initializes a new instance of the
            /// <see cref="WorkingLayer.WorkingLayerPresenter" /> class.
            /// </summary>
            /// <param name="canvas">
            /// The canvas.
            /// </param>
            internal WorkingLayerPresenter(FrameworkElement canvas)
            {
                _canvas = canvas;
                // The canvas is always a visual child; the optional input child raises the count
                // to 2.
                _childCount = 1;
                AddVisualChild(canvas);
            }

            /// <summary>
            /// Arranges the visual.
            /// </summary>
            /// <param name="finalSize">
            /// The final size.
            /// </param>
            /// <returns>
            /// The final size.
            /// </returns>
            protected override Size ArrangeOverride(Size finalSize)
            {
                var rect = new Rect(finalSize);
                _canvas.Arrange(rect);
                if (_child != null)
                {
                    _child.Arrange(rect);
                }

                return finalSize;
            }

            /// <summary>
            /// Measures the visual.
            /// </summary>
            /// <param name="availableSize">
            /// The available size.
            /// </param>
            /// <returns>
            /// The desired size.
            /// </returns>
            protected override Size MeasureOverride(Size availableSize)
            {
                _canvas.Measure(availableSize);
                if (_child != null)
                {
                    _child.Measure(availableSize);
                    // The layer's desired size follows the input; the canvas is measured but does
                    // not contribute.
                    return _child.DesiredSize;
                }

                return default(Size);
            }

            /// <summary>
            /// Gets the number of visual children.
            /// </summary>
            /// <value>
            /// The number of visual children.
            /// </value>
            protected override int VisualChildrenCount
            {
                get
                {
                    return _childCount;
                }
            }

            /// <summary>
            /// Gets the specified visual child.
            /// </summary>
            /// <param name="index">
            /// The child index.
            /// </param>
            /// <returns>
            /// The child visual.
            /// </returns>
            protected override Visual GetVisualChild(int index)
            {
                // The input, when present, is index 0 so it renders beneath the canvas at index 1.
                if (index == 0 && _child != null)
                {
                    return _child;
                }

                return _canvas;
            }

            /// <summary>
            /// Sets the visual child.
            /// </summary>
            internal FrameworkElement Child
            {
                set
                {
                    if (_child == value)
                    {
                        return;
                    }

                    // Adding the new child before removing the old one; both calls must precede
                    // the count and field update so the visual tree and VisualChildrenCount stay
                    // consistent.
                    AddVisualChild(value);
                    RemoveVisualChild(_child);
                    InvalidateMeasure();
                    InvalidateArrange();
                    _childCount = value == null ? 1 : 2;
                    _child = value;
                }
            }
        }
    }
}
