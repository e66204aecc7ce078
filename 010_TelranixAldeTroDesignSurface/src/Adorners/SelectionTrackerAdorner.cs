/*
 * Draws the selection feedback on top of the design artboard: the tracker frame and its handles, a
 * rubber-band rectangle, and a dashed outline of a preview element. The constructor subscribes to
 * the view model's SelectionChanged event. That handler copies the current selection into a local
 * list and asks for a redraw. The constructor also registers as a weak listener for changes of the
 * tracker helper's Tracker property, which redraw as well. On each pass, OnRender reads the
 * tracker helper, the local selection, RubberBand and PreviewElement, and scales every pen and
 * handle by the inverse of the artboard zoom.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.Core;
using System.Windows.Media.Imaging;
using Telranix.DesignSurface;
using System.ComponentModel;
using Telranix.Controls;
using System.Reflection;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Views;

namespace Telranix.AldeTro.DesignSurface.Adorners
{
    public class SelectionTrackerAdorner : Adorner, IWeakEventListener
    {
        private PrintView _view;
        private PrintViewModel _viewModel;
        /// <summary>
        /// Snapshot of ElementSelectionSet.Selection, refilled on each SelectionChanged; OnRender
        /// uses it only to tell a single line apart from any other selection.
        /// </summary>
        private List<SceneElement> _selection = new List<SceneElement>();
        /// <summary>
        /// Both icons are loaded once as pack resources from this class's assembly and reused on
        /// every render.
        /// </summary>
        private BitmapImage _moveHandleIcon;
        private BitmapImage _rotateHandleIcon;

        public SelectionTrackerAdorner(PrintView view, UIElement adornedElement)
            : base(adornedElement)
        {
            // With hit testing off, the adorner never receives pointer hits itself; it only
            // paints.
            this.IsHitTestVisible = false;

            _view = view;
            _viewModel = _view.ViewModel;

            // The weak listener keeps the tracker helper from holding a strong reference to this
            // adorner; a Tracker property change reaches ReceiveWeakEvent and triggers a redraw.
            PropertyChangedEventManager.AddListener(_viewModel.TrackerHelper, this, "Tracker");
            _viewModel.SelectionChanged += new EventHandler(ElementSelectionSet_Changed);
            var assy = typeof(SelectionTrackerAdorner).Assembly;
            _moveHandleIcon = new BitmapImage(UriHelper.MakePackUri("Images/icons-16/arrow-move.png", assy));
            _rotateHandleIcon = new BitmapImage(UriHelper.MakePackUri("Images/icons-16/arrow-circle-225.png", assy));
        }

        /// <summary>
        /// Clears before copying so the list mirrors only the current selection, then invalidates
        /// so OnRender makes the line-or-box choice again.
        /// </summary>
        void ElementSelectionSet_Changed(object sender, System.EventArgs e)
        {
            _selection.Clear();
            _selection.AddRange(_viewModel.ElementSelectionSet.Selection);
            this.InvalidateVisual();
        }

        public Base2DElement PreviewElement
        {
            get { return (Base2DElement)GetValue(PreviewElementProperty); }
            set { SetValue(PreviewElementProperty, value); }
        }

        /// <summary>
        /// AffectsRender makes any assignment re-run OnRender; null draws no preview outline.
        /// </summary>
        public static readonly DependencyProperty PreviewElementProperty =
            DependencyProperty.Register("PreviewElement", typeof(Base2DElement), typeof(SelectionTrackerAdorner), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        protected override void OnRender(DrawingContext dc)
        {
            // All pen widths and handle sizes are divided by Zoom, so at zoom 4 the pen is 0.25
            // units wide and the 5-unit handle radius becomes 1.25.
            double adornerThickness = 1.0 / _view.Artboard.Zoom;
            Pen rubberPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 51, 153, 255)), 1.0 / _view.Artboard.Zoom);
            Pen handlePen = new Pen(new SolidColorBrush(Color.FromArgb(255, 51, 153, 255)), 2.0 / _view.Artboard.Zoom);

            var tracker = _viewModel.TrackerHelper;

            // With no tracked elements no frame or handles are drawn, but the rubber band and
            // preview below are still drawn.
            if (tracker != null && tracker.Elements.Count > 0)
            {
                // Exactly one selected LineElement gets a line with two end handles; several
                // lines, or a line together with other elements, get the box.
                bool isLineTrack = _selection.Count == 1 && _selection[0] is LineElement;

                if (!isLineTrack)
                {
                    // The bounds rectangle is in the tracker's local space, so its effective
                    // render transform is pushed to draw it with the selection's transform. It is
                    // popped before the handles, whose positions come from GetHandlePosition.
                    dc.PushTransform(new MatrixTransform(tracker.GetEffectiveRenderTransform()));
                    dc.DrawRectangle(null, rubberPen, tracker.Bounds);
                    dc.Pop();
                }

                if (isLineTrack)
                {
                    var startPoint = tracker.GetHandlePosition(SelectionHandleHitResult.TopLeftLine);
                    var endPoint = tracker.GetHandlePosition(SelectionHandleHitResult.BottomRightLine);
                    dc.DrawLine(rubberPen, startPoint, endPoint);

                    dc.DrawEllipse(null, rubberPen, startPoint, 5.0 * adornerThickness, 5.0 * adornerThickness);
                    dc.DrawEllipse(null, rubberPen, endPoint, 5.0 * adornerThickness, 5.0 * adornerThickness);
                }
                else
                {
                    // Half the icon width in scene units, used to center both icons on their
                    // handle points: an icon 16 pixels wide at zoom 2 is 8 units wide and is
                    // shifted 4 units left and up.
                    double center = _moveHandleIcon.PixelWidth * adornerThickness * 0.5;

                    var pt = tracker.GetHandlePosition(SelectionHandleHitResult.RotationRight);
                    dc.DrawImage(_rotateHandleIcon, new Rect(pt.X - center, pt.Y - center, _rotateHandleIcon.PixelWidth * adornerThickness, _rotateHandleIcon.PixelHeight * adornerThickness));

                    pt = tracker.GetHandlePosition(SelectionHandleHitResult.Move);
                    dc.DrawImage(_moveHandleIcon, new Rect(pt.X - center, pt.Y - center, _moveHandleIcon.PixelWidth * adornerThickness, _moveHandleIcon.PixelHeight * adornerThickness));

                    // Walks the enum values from TopLeft through SkewRight in order. The two line
                    // handles and the four skew handles are skipped, and each remaining handle is
                    // drawn as a circle only if the tracker enables it.
                    for (SelectionHandleHitResult shr = SelectionHandleHitResult.TopLeft; shr <= SelectionHandleHitResult.SkewRight; shr++)
                    {
                        switch (shr)
                        {
                        case SelectionHandleHitResult.TopLeftLine:
							continue;
                        case SelectionHandleHitResult.BottomRightLine:
							continue;
                        case SelectionHandleHitResult.SkewTop:
							continue;
                        case SelectionHandleHitResult.SkewBottom:
							continue;
                        case SelectionHandleHitResult.SkewLeft:
							continue;
                        case SelectionHandleHitResult.SkewRight:
							continue;
                        }

                        if (tracker.IsHandleEnabled(shr))
                        {
                            pt = tracker.GetHandlePosition(shr);
                            dc.DrawEllipse(null, rubberPen, pt, 5.0 * adornerThickness, 5.0 * adornerThickness);
                        }
                    }
                }
            }

            // The rubber band is drawn without the tracker transform, as a translucent fill (alpha
            // 70 of 255) under a solid outline.
            if (RubberBand != null)
            {
                Pen rbPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 51, 153, 255)), 1.0 / _view.Artboard.Zoom);
                dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(70, 0, 102, 204)), rbPen, RubberBand.Value);
            }

            Base2DElement de = PreviewElement;
            if (de != null)
            {
                Pen previewPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 51, 153, 255)), 2.0 / _view.Artboard.Zoom);
                // Dash lengths are multiples of the pen thickness, so dashes and gaps are twice
                // the already zoom-scaled pen width.
                previewPen.DashStyle = new System.Windows.Media.DashStyle(new double[] { 2 }, 0);

                Matrix m = de.GetEffectiveRenderTransform();

                // Shapes are outlined by their rendered geometry and other elements by their
                // bounds rectangle, each mapped through the element's effective render transform.
                if (de is ShapeElement)
                    dc.DrawGeometry(null, previewPen, ((ShapeElement)de).RenderedGeometry.TransformGeometry(new MatrixTransform(m)));
                else
                    dc.DrawGeometry(null, previewPen, new RectangleGeometry(de.GetBounds(), 0, 0).TransformGeometry(new MatrixTransform(m)));
            }
        }

        /// <summary>
        /// Any weak event from the registered source only triggers a redraw; returning true reports
        /// the event as handled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            InvalidateVisual();
            return true;
        }

        public Rect? RubberBand
        {
            get { return (Rect?)GetValue(RubberBandProperty); }
            set { SetValue(RubberBandProperty, value); }
        }

        /// <summary>
        /// Null means no rubber band; AffectsRender redraws on every change, so each assignment
        /// during a drag is shown.
        /// </summary>
        public static readonly DependencyProperty RubberBandProperty =
            DependencyProperty.Register("RubberBand", typeof(Rect?), typeof(SelectionTrackerAdorner), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
    }
}
