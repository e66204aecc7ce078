/*
 * Wraps one FrameworkElement child as an editor element and shows it through a private Presenter
 * that serves as the element's output. It also keeps the element's Geometry matched to the child's
 * shape. Setting Child runs HandleChildChanged. That handler routes the child either straight into
 * the Presenter or into an attached Selection whose Output the Presenter shows. It also two-way
 * binds ChildHeight and ChildWidth to the child, and swaps the child's entry in the
 * BindableObject's Targets. It replaces the geometry observer with one matched to the child's
 * type: Path and OutlineText children give their own outline unless the element has a Decorator,
 * and other children give a padded rectangle. Each observer writes Element.Geometry on its own
 * triggers, and Element.UpdateGeometry asks the current one to recompute.
 */
namespace Telranix.MediaExpert.Editor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Telranix.MediaExpert.Editor.Controls;
    using Telranix.MediaExpert.Editor.Effects;
    using Telranix.MediaExpert.Editor.Helpers;
    using Telranix.MediaExpert.Editor.PropertySystem;
    using Rectangle = System.Windows.Shapes.Rectangle;

    /// <summary>
    /// XAML content placed inside an Element becomes its Child, which runs the same change handler
    /// as setting the property in code.
    /// </summary>
    [ContentProperty("Child")]
    public sealed class Element : ElementBase
    {
        /// <summary>
        /// Every change of Child, including to or from null, goes through HandleChildChanged. That
        /// handler rewires the Presenter or Selection, the bindings and the geometry observer.
        /// </summary>
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register(
            "Child",
            typeof (FrameworkElement),
            typeof (Element),
            new UIPropertyMetadata((o, e) => HandleChildChanged(o, e)));

        /// <summary>
        /// NaN is the unbound value. While a child is present, this is two-way bound to the child's
        /// Height, and it is cleared back to NaN when the child is removed.
        /// </summary>
        public static readonly DependencyProperty ChildHeightProperty = DependencyProperty.Register(
            "ChildHeight",
            typeof (double),
            typeof (Element),
            new UIPropertyMetadata(double.NaN));

        public static readonly DependencyProperty ChildWidthProperty = DependencyProperty.Register(
            "ChildWidth",
            typeof (double),
            typeof (Element),
            new UIPropertyMetadata(double.NaN));

        /// <summary>
        /// Holds one observer for the current child. HandleChildChanged disposes and replaces it on
        /// every child change, and it stays null while there is no child.
        /// </summary>
        private GeometryObserver _geometryObserver;

        /// <summary>
        /// Mirrored onto the child whenever the child is a VirtualImage, both here and in
        /// HandleChildChanged.
        /// </summary>
        private bool _isRasterizing;
        /// <summary>
        /// When non-null, the child is handed to this selection as its Input, and the Presenter
        /// shows the selection's Output instead of the child.
        /// </summary>
        private Selection _selection;
        private readonly Presenter _presenter;

        public Element()
        {
            // The same Presenter instance is kept in _presenter for rewiring and assigned to
            // InternalOuput as the element's output visual.
            InternalOuput = _presenter = new Presenter();
            var bindableObject = BindableObject.GetCurrent(this);
            bindableObject.IgnoreObjectPropertyChanged = true;
        }

        /// <summary>
        /// Every observer adds InternalPadding to the measured size, so a padding change must
        /// rebuild the geometry.
        /// </summary>
        protected override void OnInternalPaddingChanged()
        {
            UpdateGeometry();
        }

        /// <summary>
        /// Passes the child and Output through FrameworkElementHelper.EnsureArrangeInfinity first.
        /// The observer call comes after that because the observers read RenderSize or
        /// RenderedGeometry.
        /// </summary>
        protected override void UpdateGeometry()
        {
            var child = Child;
            if (child != null)
            {
                FrameworkElementHelper.EnsureArrangeInfinity(child);
            }

            FrameworkElementHelper.EnsureArrangeInfinity(Output);

            // There is no observer while Child is null, and HandleChildChanged has then already
            // set Geometry to null.
            if (_geometryObserver != null)
                _geometryObserver.UpdateGeometry();
        }

        #region Child Properties

        public FrameworkElement Child
        {
            get { return (FrameworkElement) GetValue(ChildProperty); }
            set { SetValue(ChildProperty, value); }
        }

        /// <summary>
        /// Order of steps: fix up rasterizing on the old and new child, route the new child,
        /// dispose the old observer, then either clear or rebind the size properties and build a
        /// new observer.
        /// </summary>
        private static void HandleChildChanged(
            DependencyObject o,
            DependencyPropertyChangedEventArgs e)
        {
            var element = (Element) o;
            var oldChild = (FrameworkElement) e.OldValue;
            var newChild = (FrameworkElement) e.NewValue;

            // A detached VirtualImage has its rasterizing switched off so it no longer follows
            // this element.
            var virtualImage = oldChild as VirtualImage;
            if (virtualImage != null)
            {
                virtualImage.IsRasterizing = false;
            }

            // A new VirtualImage takes the element's current flag and has EnsureBindings called
            // before it is presented.
            virtualImage = newChild as VirtualImage;
            if (virtualImage != null)
            {
                virtualImage.IsRasterizing = element.IsRasterizing;
                virtualImage.EnsureBindings();
            }

            // With a Selection attached, the Presenter already shows the selection's Output, so
            // only the selection's Input changes.
            if (element._selection != null)
            {
                element._selection.Input = newChild;
            }
            else
            {
                element._presenter.Child = newChild;
            }

            // The old observer is disposed before any new one exists, so it stops writing Geometry
            // for a child that is no longer shown.
            var geometryProvider = element._geometryObserver;
            if (geometryProvider != null)
            {
                geometryProvider.Dispose();
                element._geometryObserver = null;
            }

            var bindableObject = BindableObject.GetCurrent(element);
            if (oldChild != null)
            {
                bindableObject.Targets.Remove(oldChild);
            }

            // With no child, ClearValue returns both size properties to their NaN default, and
            // Geometry is nulled because no observer will set it.
            if (newChild == null)
            {
                element.ClearValue(ChildHeightProperty);
                element.ClearValue(ChildWidthProperty);
                element.Geometry = null;
            }
            else
            {
                // Both bindings are TwoWay, so setting ChildWidth to 200 resizes the child to
                // width 200, and a Width set on the child shows up in ChildWidth.
                element.Bind(ChildHeightProperty, newChild, FrameworkElement.HeightProperty, BindingMode.TwoWay);
                element.Bind(ChildWidthProperty, newChild, FrameworkElement.WidthProperty, BindingMode.TwoWay);

                // The observer depends on the child's type. A Path follows its Data and size, an
                // OutlineText follows its TextGeometry, and anything else gets a rectangle that
                // follows SizeChanged.
                var path = newChild as Path;
                if (path != null)
                {
                    element._geometryObserver = new PathGeometryObserver(element, path);
                }
                else
                {
                    var outlineText = newChild as OutlineText;
                    if (outlineText != null)
                    {
                        element._geometryObserver = new OutlineTextGeometryObserver(element, outlineText);
                    }
                    else
                    {
                        element._geometryObserver = new FrameworkGeometryObserver(element, newChild);
                    }
                }
                // The child joins the BindableObject's Targets only after its observer exists. The
                // old child was removed from Targets earlier in this method.
                bindableObject.Targets.Add(newChild);

                NameService.AddNamedObject(newChild);
            }
        }

        public double ChildHeight
        {
            get { return (double) GetValue(ChildHeightProperty); }
            set { SetValue(ChildHeightProperty, value); }
        }

        public double ChildWidth
        {
            get { return (double) GetValue(ChildWidthProperty); }
            set { SetValue(ChildWidthProperty, value); }
        }

        #endregion // Child Properties

        /// <summary>
        /// Setting the same value returns early. A new value is stored and pushed to the child when
        /// the child is a VirtualImage.
        /// </summary>
        internal bool IsRasterizing
        {
            get { return _isRasterizing; }
            set
            {
                if (_isRasterizing == value)
                {
                    return;
                }

                _isRasterizing = value;
                var virtualImage = Child as VirtualImage;
                if (virtualImage != null)
                {
                    virtualImage.IsRasterizing = value;
                }
            }
        }

        /// <summary>
        /// Swaps the decorating selection. The old one is detached first: its Input and
        /// DecoratedElement are nulled and it is removed from Targets.
        /// </summary>
        public Selection Selection
        {
            get { return _selection; }
            set
            {
                if (_selection == value)
                {
                    return;
                }

                var bindableObject = BindableObject.GetCurrent(this);
                if (_selection != null)
                {
                    _selection.Input = null;
                    _selection.DecoratedElement = null;
                    bindableObject.Targets.Remove(_selection);
                }

                if (value == null)
                {
                    // With no selection left, the child goes back directly into the Presenter.
                    // This happens after the old selection's Input has been cleared.
                    _presenter.Child = Child;
                }
                else
                {
                    // The Presenter shows the selection's output, and the selection receives the
                    // child as Input and this element as DecoratedElement.
                    _presenter.Child = value.Output;
                    value.Input = Child;
                    value.DecoratedElement = this;
                    bindableObject.Targets.Add(value);
                }

                // The field is written last, so during the rewiring above _selection still refers
                // to the previous selection.
                _selection = value;
            }
        }

        #region GeometryObserver Class

        /// <summary>
        ///     This private class observes Dependency Properties of the presented child and updates Element's Geometry accordingly.
        /// </summary>
        private abstract class GeometryObserver : DependencyObject, IDisposable
        {
            public abstract void Dispose();

            /// <summary>
            /// Recomputes the geometry and writes it to the element. Element.UpdateGeometry calls
            /// this after padding changes, and the subclasses call it on their own change events.
            /// </summary>
            internal abstract void UpdateGeometry();
        } // class GeometryObserver

        #endregion // GeometryObserver Class

        #region FrameworkGeometryObserver Class

        /// <summary>
        /// Produces a rectangle at the origin sized to the child's RenderSize plus padding, and
        /// rebuilds it whenever the child raises SizeChanged.
        /// </summary>
        private sealed class FrameworkGeometryObserver : GeometryObserver
        {
            private readonly ElementBase _element;
            private readonly FrameworkElement _frameworkElement;

            internal FrameworkGeometryObserver(ElementBase element, FrameworkElement frameworkElement)
            {
                _element = element;
                _frameworkElement = frameworkElement;
                // Dispose removes this handler. Without that, a child that has been swapped out
                // would keep writing Geometry onto the element.
                _frameworkElement.SizeChanged += HandleSizeChanged;
                // Called once here so the element has a geometry as soon as the observer is
                // created, before any size change.
                UpdateGeometry();
            }

            public override void Dispose()
            {
                _frameworkElement.SizeChanged -= HandleSizeChanged;
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "It is not called")]
            private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
            {
                UpdateGeometry();
            }

            internal override void UpdateGeometry()
            {
                var size = _frameworkElement.RenderSize;
                var thickness = _element.InternalPadding;
                // Worked example: RenderSize 100x50 with padding 5 on every side becomes 110x60,
                // which gives the rectangle (0,0,110,60).
                size.Width += thickness.Left + thickness.Right;
                size.Height += thickness.Bottom + thickness.Top;

                Geometry geometry;
                // A zero width or zero height, possible only when both the child's size and the
                // padding on that axis are zero, gives Geometry.Empty instead of a degenerate
                // rectangle.
                if (size.Width == 0 || size.Height == 0)
                {
                    geometry = Geometry.Empty;
                }
                else
                {
                    geometry = new RectangleGeometry(new Rect(size));
                    geometry.Freeze();
                }

                _element.Geometry = geometry;
            }
        } // class FrameworkGeometryObserver

        #endregion // FrameworkGeometryObserver Class

        #region PathGeometryObserver Class

        /// <summary>
        /// Uses the path's flattened RenderedGeometry as the element's geometry. When the element
        /// has a Decorator, it uses a padded bounding rectangle instead. Results are cached so the
        /// geometry is not flattened again on repeated calls.
        /// </summary>
        private sealed class PathGeometryObserver : GeometryObserver
        {
            /// <summary>
            /// Private property bound one way to the path's Data. Its change callback is how this
            /// observer learns that the path's geometry changed.
            /// </summary>
            private static readonly DependencyProperty DataProperty = DependencyProperty.Register(
                "Data",
                typeof (Geometry),
                typeof (PathGeometryObserver),
                new UIPropertyMetadata((o,e)=>HandleDataChanged(o,e)));

            private readonly ElementBase _element;
            private readonly Path _path;
            /// <summary>
            /// Dispose sets this before ClearValue. ClearValue fires HandleDataChanged, so the
            /// UpdateGeometry call inside it returns without writing Geometry.
            /// </summary>
            private bool _isDisposed;
            /// <summary>
            /// The cache: _keyGeometry is the input last used, and _valueGeometry is the frozen
            /// result. _isRectangle tells whether that result is the Decorator rectangle or a
            /// flattened path.
            /// </summary>
            private bool _isRectangle;
            private Geometry _keyGeometry;
            private Geometry _valueGeometry;

            internal PathGeometryObserver(ElementBase element, Path path)
            {
                _element = element;
                _path = path;
                path.SizeChanged += HandleSizeChanged;
                // The constructor makes no direct UpdateGeometry call. The first computation comes
                // from HandleDataChanged when the binding transfers a non-null Data, or from a
                // later SizeChanged.
                this.Bind(DataProperty, path, Path.DataProperty);
            }

            public override void Dispose()
            {
                _isDisposed = true;
                _path.SizeChanged -= HandleSizeChanged;
                ClearValue(DataProperty);
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "It is not called")]
            private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
            {
                UpdateGeometry();
            }

            internal override void UpdateGeometry()
            {
                if (_isDisposed)
                {
                    return;
                }

                // Runs before RenderSize and RenderedGeometry are read below, so both are taken
                // after the helper has processed the path.
                FrameworkElementHelper.EnsureArrangeInfinity(_path);

                Geometry geometry;
                // With a Decorator the element uses a padded rectangle. For a 40x30 path with
                // padding 2 on every side, that is (0,0,44,34), and it is reused while the padded
                // size stays 44x34.
                if (_element.Decorator != null)
                {
                    var size = _path.RenderSize;
                    var thickness = _element.InternalPadding;
                    size.Width += thickness.Left + thickness.Right;
                    size.Height += thickness.Bottom + thickness.Top;

                    // The cached rectangle starts at the origin, so its Bounds.Size equals the
                    // size it was built from. _isRectangle keeps a cached flattened path from
                    // being mistaken for the rectangle.
                    if (_isRectangle && (_valueGeometry.Bounds.Size == size))
                    {
                        geometry = _valueGeometry;
                    }
                    else
                    {
                        _isRectangle = true;
                        geometry = _keyGeometry = _valueGeometry = new RectangleGeometry(new Rect(size));
                        geometry.Freeze();
                    }
                }
                else if (_path.RenderedGeometry == _keyGeometry)
                {
                    geometry = _valueGeometry;
                }
                else
                {
                    // GetFlattenedPathGeometry approximates curves with line segments. The input
                    // is recorded as the new key before the geometry is flattened and frozen.
                    _isRectangle = false;
                    _keyGeometry = _path.RenderedGeometry;
                    geometry = _valueGeometry = _path.RenderedGeometry.GetFlattenedPathGeometry();
                    geometry.Freeze();
                }

                _element.Geometry = geometry;
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "It is not called")]
            private static void HandleDataChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                var oldValue = e.OldValue;
                var newValue = e.NewValue;
                var geometryProvider = (PathGeometryObserver) o;
                geometryProvider.UpdateGeometry();

                if (oldValue == newValue)
                {
                    return;
                }

                var oldGeometry = (Geometry) oldValue;
                var newGeometry = (Geometry) newValue;

                var bindableObject = BindableObject.GetCurrent(geometryProvider._element);
                if (oldGeometry != null)
                {
                    bindableObject.Targets.Remove(oldGeometry);
                }

                if (newGeometry != null)
                {
                    bindableObject.Targets.Add(newGeometry);
                }
            }
        } // class PathGeometryObserver

        #endregion // PathGeometryObserver Class

        #region Presenter Class

        /// <summary>
        /// Hosts at most one child above a transparent rectangle. Both are arranged over the full
        /// final area, and the Presenter reports the child's desired size.
        /// </summary>
        private sealed class Presenter : FrameworkElement
        {
            private FrameworkElement _child;
            /// <summary>
            /// Reported as VisualChildrenCount. The Child setter makes it 1 when there is no child
            /// (rectangle only) and 2 with a child.
            /// </summary>
            private int _childCount;
            private readonly Rectangle _rectangle;

            internal Presenter()
            {
                // The rectangle is visual index 0, so it is drawn beneath the child. It does not
                // take part in hit testing.
                _rectangle = new Rectangle
                {
                    Fill = Brushes.Transparent,
                    IsHitTestVisible = false,
                    StrokeThickness = 0.0
                };
                AddVisualChild(_rectangle);
            }

            /// <summary>
            ///   When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
            /// </summary>
            /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
            /// <returns>
            ///   The actual size that is used after the element is arranged in layout.
            /// </returns>
            protected override Size ArrangeOverride(Size finalSize)
            {
                // The child and the rectangle are arranged over the same rectangle at (0,0), sized
                // to finalSize.
                var rect = new Rect(finalSize);
                if (_child != null)
                {
                    _child.Arrange(rect);
                }

                _rectangle.Arrange(rect);
                return finalSize;
            }

            /// <summary>
            ///   Overrides <see cref="M:System.Windows.Media.Visual.GetVisualChild(System.Int32)" />, and returns a child at the specified index from a collection of child elements.
            /// </summary>
            /// <param name="index">The zero-based index of the requested child element in the collection.</param>
            /// <returns>
            ///   The requested child element.
            /// </returns>
            protected override Visual GetVisualChild(int index)
            {
                // Index 0 is the rectangle, and any other index returns the child.
                return index == 0 ? _rectangle : _child;
            }

            /// <summary>
            ///   Measures the child and returns its desired size.
            /// </summary>
            /// <param name="availableSize">The available size that parent can give to the child. Infinity can be specified as a value to indicate that the parent will size to whatever content is available.</param>
            /// <returns>
            ///   The size that this object determines it needs during layout, based on its calculations of child object allotted sizes.
            /// </returns>
            protected override Size MeasureOverride(Size availableSize)
            {
                // With no child, the Presenter wants no space and the rectangle is not measured.
                if (_child == null)
                {
                    return default(Size);
                }

                _child.Measure(availableSize);
                _rectangle.Measure(availableSize);
                // Only the child's desired size counts; the rectangle is measured but does not
                // affect the result.
                return _child.DesiredSize;
            }

            internal FrameworkElement Child
            {
                set
                {
                    if (_child == value)
                    {
                        return;
                    }

                    // The new visual is added before the old one is removed. After that, _child
                    // and the count are updated and layout is invalidated so the new child is
                    // measured and arranged.
                    AddVisualChild(value);
                    RemoveVisualChild(_child);
                    _child = value;
                    _childCount = value == null ? 1 : 2;
                    InvalidateMeasure();
                    InvalidateArrange();
                }
            }

            /// <summary>
            ///   Gets the number of visual child elements within this element.
            /// </summary>
            /// <returns>
            ///   The number of visual child elements for this element.
            /// </returns>
            protected override int VisualChildrenCount
            {
                get { return _childCount; }
            }
        } // class Presenter

        #endregion // Presenter Class

        #region OutlineTextGeometryObserver Class

        /// <summary>
        /// This private class observes Dependency Properties of the presented outline text and updates Element's Geometry accordingly.
        /// </summary>
        private sealed class OutlineTextGeometryObserver : GeometryObserver
        {
            /// <summary>
            /// Private property bound to the OutlineText's TextGeometry. Its callback is the only
            /// trigger this observer subscribes to, because no SizeChanged handler is attached.
            /// </summary>
            private static readonly DependencyProperty TextGeometryProperty = DependencyProperty.Register(
                "TextGeometry",
                typeof (Geometry),
                typeof (OutlineTextGeometryObserver),
                new UIPropertyMetadata((o, e) => HandleTextGeometryChanged(o, e)));

            private readonly ElementBase _element;
            /// <summary>
            /// Set in Dispose before ClearValue. ClearValue fires HandleTextGeometryChanged, and
            /// this flag makes that last call a no-op.
            /// </summary>
            private bool _isDisposed;
            private readonly OutlineText _outlineText;

            internal OutlineTextGeometryObserver(ElementBase element, OutlineText outlineText)
            {
                _element = element;
                _outlineText = outlineText;
                this.Bind(TextGeometryProperty, _outlineText, OutlineText.TextGeometryProperty);
            }

            public override void Dispose()
            {
                _isDisposed = true;
                ClearValue(TextGeometryProperty);
            }

            internal override void UpdateGeometry()
            {
                if (_isDisposed)
                {
                    return;
                }

                Geometry geometry;
                if (_element.Decorator != null)
                {
                    var size = _outlineText.RenderSize;
                    var thickness = _element.InternalPadding;
                    size.Width += thickness.Left + thickness.Right;
                    size.Height += thickness.Bottom + thickness.Top;

                    // A new rectangle is built on every call, with no cache. For a RenderSize of
                    // 120x20 and padding 4 on every side, it is (0,0,128,28).
                    geometry = new RectangleGeometry(new Rect(size));
                }
                else
                {
                    // This reads the bound copy of the text geometry. It may be null until
                    // OutlineText produces one, and Freeze is then skipped.
                    geometry = (Geometry)GetValue(TextGeometryProperty);
                }

                if (geometry != null)
                {
                    geometry.Freeze();
                }

                _element.Geometry = geometry;
            }

            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "It is not called")]
            private static void HandleTextGeometryChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                var geometryProvider = (OutlineTextGeometryObserver)o;
                geometryProvider.UpdateGeometry();
            }
        } // class OutlineTextGeometryObserver

        #endregion // OutlineTextGeometryObserver Class
    } // class Element
} // namespace Telranix.MediaExpert.Editor
