using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.Controls
{
    public delegate void ZoomChangedEventHandler(object sender, ZoomChangedEventArgs e);

    /// <summary>
    /// The zoom of a <see cref="ZoomViewer"/> changed.
    /// </summary>
    public class ZoomChangedEventArgs : EventArgs
    {
        public ZoomChangedEventArgs(double zoom)
        {
            Zoom = zoom;
        }

        public double Zoom { get; private set; }
    }

    /// <summary>
    /// The zooming and scrolling client of a <see cref="ZoomViewer"/>, as <see cref="ZoomContentPresenter"/> is.
    /// </summary>
    public interface IZoomInfo
    {
        ZoomViewer ZoomOwner { get; set; }
        double Zoom { get; }
        double HorizontalOffset { get; }
        double VerticalOffset { get; }
        void ZoomToFit();
        void ZoomToCenter(Point center, double zoom);
        void ZoomIn(Point center);
        void ZoomOut(Point center);
        void DoMouseWheel(MouseWheelEventArgs e);
    }

    /// <summary>
    /// A content control whose content is shown zoomed by a <see cref="ZoomContentPresenter"/> in its template.
    /// The static commands act on the viewer they are targeted at.
    /// </summary>
    public class ZoomViewer : ContentControl
    {
        public static readonly RoutedCommand ZoomIn = new RoutedCommand("ZoomIn", typeof(ZoomViewer));
        public static readonly RoutedCommand ZoomOut = new RoutedCommand("ZoomOut", typeof(ZoomViewer));
        public static readonly RoutedCommand Fit = new RoutedCommand("Fit", typeof(ZoomViewer));
        public static readonly RoutedCommand ActualSize = new RoutedCommand("ActualSize", typeof(ZoomViewer));
        /// <summary>Zooms to the factor given as parameter.</summary>
        public static readonly RoutedCommand ZoomFactor = new RoutedCommand("ZoomFactor", typeof(ZoomViewer));

        private double _lastZoom = double.NaN;

        public event ZoomChangedEventHandler ZoomChanged;

        static ZoomViewer()
        {
            ControlTemplate template = new ControlTemplate(typeof(ZoomViewer));
            template.VisualTree = new FrameworkElementFactory(typeof(ZoomContentPresenter));
            TemplateProperty.OverrideMetadata(typeof(ZoomViewer), new FrameworkPropertyMetadata(template));
            ClipToBoundsProperty.OverrideMetadata(typeof(ZoomViewer), new FrameworkPropertyMetadata(true));

            Register(ZoomIn, v => v.ScrollInfo.ZoomIn(v.Center));
            Register(ZoomOut, v => v.ScrollInfo.ZoomOut(v.Center));
            Register(Fit, v => v.ScrollInfo.ZoomToFit());
            Register(ActualSize, v => v.ZoomToCenter(1.0));
            CommandManager.RegisterClassCommandBinding(typeof(ZoomViewer), new CommandBinding(ZoomFactor,
                (s, e) => ((ZoomViewer)s).ZoomToCenter(Convert.ToDouble(e.Parameter)),
                (s, e) => e.CanExecute = ((ZoomViewer)s).ScrollInfo != null && e.Parameter is IConvertible));
        }

        private static void Register(RoutedCommand command, Action<ZoomViewer> action)
        {
            CommandManager.RegisterClassCommandBinding(typeof(ZoomViewer), new CommandBinding(command,
                (s, e) => action((ZoomViewer)s),
                (s, e) => e.CanExecute = ((ZoomViewer)s).ScrollInfo != null));
        }

        /// <summary>
        /// The zooming client, set by the presenter of the template.
        /// </summary>
        public IZoomInfo ScrollInfo { get; set; }

        /// <summary>
        /// The presenter of the template; null before the template is applied.
        /// </summary>
        public ZoomContentPresenter ZoomContentPresenter
        {
            get { return VisualChildrenCount > 0 ? GetVisualChild(0) as ZoomContentPresenter : null; }
        }

        public double Zoom
        {
            get { return ScrollInfo != null ? ScrollInfo.Zoom : 1.0; }
        }

        /// <summary>
        /// The content point at the middle of the view (offsets are the zoomed centre).
        /// </summary>
        private Point Center
        {
            get { return new Point(ScrollInfo.HorizontalOffset / ScrollInfo.Zoom, ScrollInfo.VerticalOffset / ScrollInfo.Zoom); }
        }

        /// <summary>
        /// Zooms to the factor, keeping the middle of the view in place.
        /// </summary>
        public void ZoomToCenter(double zoom)
        {
            if (ScrollInfo != null)
                ScrollInfo.ZoomToCenter(Center, zoom);
        }

        /// <summary>
        /// Called by the client when its extent, viewport, offsets or zoom changed; raises ZoomChanged when the
        /// zoom differs from the last one reported.
        /// </summary>
        public void InvalidateScrollInfo()
        {
            double zoom = Zoom;
            if (zoom != _lastZoom)
            {
                _lastZoom = zoom;
                if (ZoomChanged != null)
                    ZoomChanged(this, new ZoomChangedEventArgs(zoom));
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            if (ScrollInfo != null && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                ScrollInfo.DoMouseWheel(e);
                e.Handled = true;
            }
        }
    }

    internal static class DoubleUtil
    {
        public static bool AreClose(double a, double b)
        {
            return a == b || Math.Abs(a - b) < 1e-10 * (Math.Abs(a) + Math.Abs(b) + 10.0);
        }

        public static bool AreClose(Size a, Size b)
        {
            return AreClose(a.Width, b.Width) && AreClose(a.Height, b.Height);
        }

        public static bool AreClose(Vector a, Vector b)
        {
            return AreClose(a.X, b.X) && AreClose(a.Y, b.Y);
        }
    }
}
