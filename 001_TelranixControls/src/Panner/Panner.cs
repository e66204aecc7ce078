/*
 * Paints the viewer's content as a uniformly stretched VisualBrush background and maps clicks back
 * through the same scaling to content coordinates. Those coordinates go to the viewer's
 * ZoomToCenter at the current zoom.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.Controls.Panner
{
    /// <summary>
    /// An overview of a <see cref="ZoomViewer"/>'s content; a click centres the viewer on the clicked point.
    /// </summary>
    public class Panner : Border
    {
        public static readonly DependencyProperty ZoomViewerProperty =
            DependencyProperty.Register("ZoomViewer", typeof(ZoomViewer), typeof(Panner), new PropertyMetadata(HandleZoomViewerChanged));

        public ZoomViewer ZoomViewer
        {
            get { return (ZoomViewer)GetValue(ZoomViewerProperty); }
            set { SetValue(ZoomViewerProperty, value); }
        }

        /// <summary>
        /// The brush is built only when ZoomViewer is set, so replacing the viewer's Content later
        /// is not picked up until ZoomViewer is set again.
        /// </summary>
        private static void HandleZoomViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Panner panner = (Panner)d;
            Visual content = panner.ZoomViewer == null ? null : panner.ZoomViewer.Content as Visual;
            panner.Background = content == null ? null : new VisualBrush(content) { Stretch = Stretch.Uniform };
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            FrameworkElement content = ZoomViewer == null ? null : ZoomViewer.Content as FrameworkElement;
            if (content == null || ZoomViewer.ScrollInfo == null || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            // The brush is uniform: the content is scaled by the smaller ratio and centred in the panner.
            double scale = System.Math.Min(ActualWidth / content.ActualWidth, ActualHeight / content.ActualHeight);
            Point p = e.GetPosition(this);
            // For example, a 200 x 100 panner with 400 x 400 content gives scale 0.25. The content
            // is drawn as 100 x 100 with a 50-pixel left margin, so a click at (100, 50) maps to
            // (200, 200), the content's centre.
            Point center = new Point((p.X - (ActualWidth - content.ActualWidth * scale) / 2) / scale,
                                     (p.Y - (ActualHeight - content.ActualHeight * scale) / 2) / scale);
            // Only the centre moves; the current zoom is passed back unchanged.
            ZoomViewer.ScrollInfo.ZoomToCenter(center, ZoomViewer.Zoom);
        }
    }
}
