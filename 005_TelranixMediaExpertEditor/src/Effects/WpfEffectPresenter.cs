/*
 * Hosts exactly one visual child at a time: either a FastPresenter holding the content under its
 * live WPF effect, or an Image showing a cached bitmap. Setting BitmapCached swaps between the
 * two, and setting it to null brings the presenter back. Padding adds room around the presenter
 * when measuring and offsets it when arranging. The bitmap image is laid out at its own size from
 * the origin, with no padding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor.Effects
{
    /// <summary>
    /// Shows a WpfEffect's input (Content) through its live WPF effect (on EffectPresenter), or
    /// the rendered bitmap (BitmapCached) in its place; Padding is the room the effect draws in
    /// around the input.
    /// </summary>
    internal sealed class WpfEffectPresenter : FrameworkElement
    {
        /// <summary>
        /// Constructed once and reused, so its content survives switches to the bitmap and back.
        /// </summary>
        private readonly FastPresenter _effectPresenter = new FastPresenter();
        private readonly Image _image = new Image { Stretch = Stretch.None };
        private BitmapCached _bitmapCached;
        private Thickness _padding;
        private UIElement _child;

        public WpfEffectPresenter()
        {
            // Starting with the presenter as the child keeps _child non-null, which
            // VisualChildrenCount and the layout overrides rely on.
            SetChild(_effectPresenter);
        }

        public WpfEffect Decorator { get; set; }

        public FastPresenter EffectPresenter
        {
            get { return _effectPresenter; }
        }

        public FrameworkElement Content
        {
            get { return _effectPresenter.Content; }
            set { _effectPresenter.Content = value; }
        }

        public BitmapCached BitmapCached
        {
            get { return _bitmapCached; }
            set
            {
                _bitmapCached = value;
                _image.Source = value == null ? null : value.Bitmap;
                // A non-null bitmap shows the image. Null restores the effect presenter.
                SetChild(value == null ? (UIElement)_effectPresenter : _image);
            }
        }

        public Thickness Padding
        {
            get { return _padding; }
            set
            {
                _padding = value;
                // Only the presenter's layout uses the padding, but measure is invalidated
                // whichever child is shown.
                InvalidateMeasure();
            }
        }

        private void SetChild(UIElement child)
        {
            // Returning early avoids adding the same child twice. WPF throws if a visual that
            // already has a parent is added again.
            if (_child == child)
                return;
            if (_child != null)
                RemoveVisualChild(_child);
            _child = child;
            AddVisualChild(child);
            InvalidateMeasure();
        }

        protected override int VisualChildrenCount
        {
            // Always 1, because _child is set in the constructor and SetChild never receives null.
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _child;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            _child.Measure(availableSize);
            var size = _child.DesiredSize;
            // Padding widens only the live-effect view. For example, a desired size of 100×50 with
            // 10 on every side measures as 120×70.
            if (_child == _effectPresenter)
            {
                size.Width += _padding.Left + _padding.Right;
                size.Height += _padding.Top + _padding.Bottom;
            }
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The presenter is placed at (Left, Top) inside the padded area, while the image is
            // placed at (0, 0). Either way the full finalSize is returned.
            var rect = _child == _effectPresenter
                           ? new Rect(_padding.Left, _padding.Top, _child.DesiredSize.Width, _child.DesiredSize.Height)
                           : new Rect(_child.DesiredSize);
            _child.Arrange(rect);
            return finalSize;
        }
    }
}
