using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// A visible node of the document. Its ElementPresenter (Output) shows its content
    /// (InternalOuput), or, when a decorator (effect) is set, the decorator's output made from a
    /// raster of the content. Geometry is its outline for hit testing and selection.
    /// </summary>
    public abstract class ElementBase : DocumentItem
    {
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register("Geometry", typeof(Geometry), typeof(ElementBase), new UIPropertyMetadata());

        public static readonly DependencyProperty DecoratorProperty = DependencyProperty.Register("Decorator", typeof(DecoratorBase), typeof(ElementBase), new UIPropertyMetadata((o, e) => ((ElementBase)o).HandleDecoratorChanged((DecoratorBase)e.OldValue, (DecoratorBase)e.NewValue)));

        public static readonly DependencyProperty RenderTransformProperty = UIElement.RenderTransformProperty.AddOwner(typeof(ElementBase));

        public static readonly DependencyProperty WidthProperty = FrameworkElement.WidthProperty.AddOwner(typeof(ElementBase));

        public static readonly DependencyProperty HeightProperty = FrameworkElement.HeightProperty.AddOwner(typeof(ElementBase));

        public static readonly DependencyProperty OpacityProperty = UIElement.OpacityProperty.AddOwner(typeof(ElementBase));

        private readonly ElementPresenter _presenter;
        private FrameworkElement _internalOutput;
        private Thickness _internalPadding;
        private bool _isRenderPending;

        protected ElementBase()
        {
            _presenter = new ElementPresenter(this);
            _presenter.Bind(UIElement.RenderTransformProperty, this, RenderTransformProperty, BindingMode.OneWay);
            _presenter.Bind(FrameworkElement.WidthProperty, this, WidthProperty, BindingMode.OneWay);
            _presenter.Bind(FrameworkElement.HeightProperty, this, HeightProperty, BindingMode.OneWay);
            _presenter.Bind(UIElement.OpacityProperty, this, OpacityProperty, BindingMode.OneWay);
        }

        public Geometry Geometry
        {
            get { return (Geometry)GetValue(GeometryProperty); }
            set { SetValue(GeometryProperty, value); }
        }

        public DecoratorBase Decorator
        {
            get { return (DecoratorBase)GetValue(DecoratorProperty); }
            set { SetValue(DecoratorProperty, value); }
        }

        public Transform RenderTransform
        {
            get { return (Transform)GetValue(RenderTransformProperty); }
            set { SetValue(RenderTransformProperty, value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        /// <summary>
        /// The visual that shows this element in its parent.
        /// </summary>
        public FrameworkElement Output
        {
            get { return _presenter; }
        }

        /// <summary>
        /// The group that holds this element.
        /// </summary>
        public new ElementBase LogicalParent
        {
            get { return base.LogicalParent as ElementBase; }
        }

        /// <summary>
        /// Whether the element is a shape of the selection layer.
        /// </summary>
        public bool IsSelectionElement { get; set; }

        public ElementPresenter ContentPresenter
        {
            get { return _presenter; }
        }

        /// <summary>
        /// The content the element shows (before any decorator).
        /// </summary>
        protected FrameworkElement InternalOuput
        {
            get { return _internalOutput; }
            set
            {
                _internalOutput = value;
                _presenter.UpdateChild();
            }
        }

        /// <summary>
        /// The decorator whose mask or settings are being edited.
        /// </summary>
        internal DecoratorBase ActiveDecorator { get; set; }

        /// <summary>
        /// Shows the decorators' rendered result instead of their live WPF effects.
        /// </summary>
        public bool IsEffectPreview { get; set; }

        public bool IsEffectTransitionEnabled
        {
            get { return _presenter.IsEffectTransitionEnabled; }
            set { _presenter.IsEffectTransitionEnabled = value; }
        }

        /// <summary>
        /// The room the decorators need around the content (a drop shadow, a glow).
        /// </summary>
        public Thickness InternalPadding
        {
            get { return _internalPadding; }
            private set
            {
                if (_internalPadding == value)
                    return;
                _internalPadding = value;
                OnInternalPaddingChanged();
            }
        }

        public void AddDecorator(DecoratorBase decorator)
        {
            DocumentHelper.AddDecorator(this, decorator);
        }

        /// <summary>
        /// The nearest element that holds both this element and the other one.
        /// </summary>
        public ElementBase FindCommonElement(ElementBase other)
        {
            var ancestors = new HashSet<DocumentItem>();
            for (DocumentItem item = this; item != null; item = item.LogicalParent)
                ancestors.Add(item);
            for (DocumentItem item = other; item != null; item = item.LogicalParent)
            {
                if (ancestors.Contains(item) && item is ElementBase)
                    return (ElementBase)item;
            }
            return null;
        }

        /// <summary>
        /// Calls the action on every descendant element and decorator.
        /// </summary>
        public void ForEachChild(Action<DocumentItem> action)
        {
            ForEachChildElement(e =>
            {
                action(e);
                var decorator = e.Decorator;
                if (decorator != null)
                {
                    action(decorator);
                    decorator.ForEachChildDecorator(d => action(d));
                }
            });
        }

        /// <summary>
        /// Calls the action on every descendant element, depth first.
        /// </summary>
        public void ForEachChildElement(Action<ElementBase> action)
        {
            ForEachChildElement(e =>
            {
                action(e);
                return TreeNavigationResult.ContinueWithChild;
            });
        }

        /// <summary>
        /// Walks the descendant elements; the action's result says whether to enter an element's
        /// children, go on with the next one or stop.
        /// </summary>
        public void ForEachChildElement(Func<ElementBase, TreeNavigationResult> action)
        {
            Walk(this, action);
        }

        private static bool Walk(ElementBase element, Func<ElementBase, TreeNavigationResult> action)
        {
            var group = element as ElementGroup;
            if (group == null)
                return true;
            foreach (var child in new List<ElementBase>(group.Children))
            {
                var result = action(child);
                if (result == TreeNavigationResult.Stop)
                    return false;
                if (result == TreeNavigationResult.ContinueWithChild && !Walk(child, action))
                    return false;
            }
            return true;
        }

        internal void MakeIsRasterizing(bool isRasterizing)
        {
            var element = this as Element;
            if (element != null)
                element.IsRasterizing = isRasterizing;
            ForEachChildElement(e =>
            {
                var child = e as Element;
                if (child != null)
                    child.IsRasterizing = isRasterizing;
            });
        }

        /// <summary>
        /// Rasterizes the content into the decorator's input and renders the decorator chain again.
        /// </summary>
        internal void CaptureRasterize()
        {
            var decorator = Decorator;
            if (decorator == null || _internalOutput == null || BitmapSourceHelper.IsRasterizing)
                return;
            FrameworkElementHelper.EnsureArrangeInfinity(_internalOutput);
            // A group's panel takes no room of its own: its content is as large as the group (the page of a document).
            var size = this is ElementGroup ? new Size(Width, Height) : _internalOutput.RenderSize;
            if (!(size.Width >= 1 && size.Height >= 1))
                return;
            MakeIsRasterizing(true);
            // The page under an effect on the whole document is kept in its presenter undrawn (see UpdateChild).
            var opacity = _internalOutput.Opacity;
            _internalOutput.Opacity = 1;
            var bitmap = BitmapSourceHelper.Rasterize(_internalOutput, new RectangleGeometry(new Rect(size)), 96, 96);
            _internalOutput.Opacity = opacity;
            MakeIsRasterizing(false);
            var input = new BitmapCached(bitmap);
            RasterizedImage = null;
            DecoratorBase.FindFirstDecorator(decorator).SetInput(input);
            InvalidateRender();
        }

        /// <summary>
        /// Renders the decorator chain as DecoratorCollection and DecoratorGroup.UpdateFirstDecorator link
        /// it: the first decorator takes the rasterized content, each one's result (after its blend) is the
        /// input of the next, its ParentItem, up to the group; a delayed one passes its input on. The element
        /// shows the end of the chain.
        /// </summary>
        internal void InvalidateRender()
        {
            var group = Decorator;
            var first = DecoratorBase.FindFirstDecorator(group);
            var input = first == group ? null : first.Input as VirtualImage;
            if (input != null)
            {
                using (var context = new RenderContext(input.BitmapCached, EditorContext.Current.RenderingInfo))
                {
                    for (var decorator = first; decorator != null && decorator != group; decorator = decorator.ParentItem as DecoratorBase)
                    {
                        if (decorator is DecoratorGroup)
                            continue;
                        decorator.SetInput(context.OutputCached);
                        if (decorator.IsDelayed)
                            continue;
                        decorator.PrepareForRender();
                        decorator.RenderAsync(context);
                        decorator.UnPrepareForRender();
                    }
                }
            }
            UpdateMaskSizeAndPadding();
            _presenter.UpdateChild();
        }

        protected override void OnCollectionChanged(DocumentItem source, DocumentCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(source, e);
            if (source == this)
                InvalidateContent();
            else if (source is DecoratorBase)
                RenderLater();
        }

        /// <summary>
        /// A text's outline follows what is typed: the raster that shows the text is taken again.
        /// </summary>
        protected override void OnPropertyChanged(DocumentItem source, DocumentPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(source, e);
            var element = source as Element;
            if (e.Property == GeometryProperty && element != null && element.Child is OutlineText)
                InvalidateContent();
        }

        /// <summary>
        /// The content changed (a group's children, a text): each decorator renders again, from a new raster.
        /// </summary>
        private void InvalidateContent()
        {
            var decorator = Decorator;
            if (decorator == null)
                return;
            decorator.RasterizedImage = null;
            decorator.ForEachChildDecorator(d => d.RasterizedImage = null);
            DecoratorBase.FindFirstDecorator(decorator).SetInput(null);
            RenderLater();
        }

        /// <summary>
        /// A decorator's setting changed (IsEffectDirty, see DocumentItem) or the decorators did: the chain renders
        /// again once the change is done, from a new raster of the content where the first decorator lost it.
        /// </summary>
        internal void RenderLater()
        {
            if (_isRenderPending || Decorator == null)
                return;
            _isRenderPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                _isRenderPending = false;
                var first = DecoratorBase.FindFirstDecorator(Decorator);
                if (first != null && first.Input == null)
                    CaptureRasterize();
                else
                    InvalidateRender();
            }));
        }

        internal void UpdateMaskSizeAndPadding()
        {
            var decorator = Decorator;
            InternalPadding = decorator == null ? new Thickness() : decorator.Padding;
        }

        internal void HandleIsEditingMaskChanged()
        {
            _presenter.UpdateChild();
        }

        /// <summary>
        /// Hides the element's output while it (or a parent) is hidden, and passes the state on to
        /// its decorator.
        /// </summary>
        protected override void OnIsVisibleInternalChanged()
        {
            base.OnIsVisibleInternalChanged();
            _presenter.Visibility = IsVisibleInternal ? Visibility.Visible : Visibility.Hidden;
            if (Decorator != null)
                Decorator.UpdateIsVisibleInternal();
        }

        protected virtual void OnInternalPaddingChanged()
        {
        }

        protected virtual void UpdateGeometry()
        {
        }

        private void HandleDecoratorChanged(DecoratorBase oldValue, DecoratorBase newValue)
        {
            if (oldValue != null)
            {
                oldValue.OutputChanged = null;
                oldValue.SetParent(null, null);
                oldValue.DecoratedElement = null;
            }
            if (newValue != null)
            {
                newValue.SetParent(this, this);
                newValue.DecoratedElement = this;
                newValue.OutputChanged = () => _presenter.UpdateChild();
                CaptureRasterize();
            }
            // A group's children hand their changes on to its first decorator, or to the group without one.
            var group = this as ElementGroup;
            if (group != null)
                group.Children.SetParent(group, newValue == null ? (DocumentItem)this : DecoratorBase.FindFirstDecorator(newValue));
            UpdateMaskSizeAndPadding();
            _presenter.UpdateChild();
        }

        /// <summary>
        /// The visual of an element: its decorator's output when it has one ready, else its content.
        /// </summary>
        public sealed class ElementPresenter : FrameworkElement
        {
            private FrameworkElement _child;
            private FrameworkElement _content;
            private System.Windows.Controls.Image _temporaryImage;

            internal ElementPresenter(ElementBase element)
            {
                Element = element;
                IsEffectTransitionEnabled = true;
            }

            public ElementBase Element { get; private set; }

            public bool IsEffectTransitionEnabled { get; set; }

            /// <summary>
            /// A bitmap shown in place of the element while it is set (during a change that
            /// rebuilds its content).
            /// </summary>
            public System.Windows.Media.Imaging.BitmapSource TemporaryBitmap
            {
                get { return _temporaryImage == null ? null : (System.Windows.Media.Imaging.BitmapSource)_temporaryImage.Source; }
                set
                {
                    _temporaryImage = value == null ? null : new System.Windows.Controls.Image { Source = value, Stretch = Stretch.None };
                    UpdateChild();
                }
            }

            public void CaptureRasterize(bool invalidate)
            {
                Element.CaptureRasterize();
                if (invalidate)
                    InvalidateVisual();
            }

            internal void UpdateChild()
            {
                // The end of the chain, the last decorator of the group, shows the result.
                var decorator = Element.Decorator;
                for (var group = decorator as DecoratorGroup; group != null && group.Children.Count != 0; group = decorator as DecoratorGroup)
                    decorator = group.Children[group.Children.Count - 1];
                if (decorator != null)
                    decorator.OutputChanged = UpdateChild;
                var child = _temporaryImage ?? (decorator != null && decorator.Output != null && decorator.Input != null && !decorator.IsEditingMask ? decorator.Output : Element._internalOutput);
                // Under an effect on the whole document its page stays, undrawn, so that a click finds the layer under it.
                var content = child != Element._internalOutput && Element is RootElement ? Element._internalOutput : null;
                if (child == _child && content == _content)
                    return;
                if (_child != null)
                    RemoveVisualChild(_child);
                if (_content != null)
                {
                    RemoveVisualChild(_content);
                    _content.Opacity = 1;
                }
                var parent = child == null ? null : VisualTreeHelper.GetParent(child) as ElementPresenter;
                if (parent != null)
                    parent.Detach(child);
                _child = child;
                if (child != null)
                    AddVisualChild(child);
                _content = content;
                if (content != null)
                {
                    content.Opacity = 0;
                    AddVisualChild(content);
                }
                InvalidateMeasure();
            }

            private void Detach(FrameworkElement child)
            {
                if (_child == child)
                {
                    RemoveVisualChild(child);
                    _child = null;
                }
            }

            protected override int VisualChildrenCount
            {
                get { return (_child == null ? 0 : 1) + (_content == null ? 0 : 1); }
            }

            /// <summary>
            /// A decorator's input ignores the mouse, so a decorated element is hit anywhere in its bounds.
            /// </summary>
            protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
            {
                if (Element.Decorator != null && new Rect(RenderSize).Contains(hitTestParameters.HitPoint))
                    return new PointHitTestResult(this, hitTestParameters.HitPoint);
                return base.HitTestCore(hitTestParameters);
            }

            protected override Visual GetVisualChild(int index)
            {
                return index == 0 && _child != null ? _child : _content;
            }

            protected override Size MeasureOverride(Size availableSize)
            {
                if (_content != null)
                    _content.Measure(availableSize);
                if (_child == null)
                    return new Size();
                _child.Measure(availableSize);
                return _child.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                if (_child != null)
                    _child.Arrange(new Rect(finalSize));
                if (_content != null)
                    _content.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}
