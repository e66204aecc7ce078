/*
 * Draws the pen tool's editing overlay for every selected path element: the path outline, square
 * anchors, round Bezier control handles, and a tangent handle at the end of the figure being
 * drawn. A change to the element selection rebuilds a cached list of path elements. A change to
 * the path-part selection only triggers a redraw. OnRender asks the pen tool for each element's
 * scene path and turns the selected path parts into one bit per point index with GetBitArrays. It
 * then walks each figure's segments, filling a marker green when its bit is set and white
 * otherwise. EditingElement, PathEditContext and LastTangent are set from outside and decide which
 * segment is highlighted and where the tangent handle goes.
 */
using System;
using System.Windows.Media;

using System.Collections.Generic;
using System.Collections;

using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.ViewModels;
using System.Linq;
using Telranix.Core;
using Telranix.AldeTro.DesignSurface.Views;
using System.Windows.Documents;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;
using Telranix.AldeTro.DesignSurface.Tools;

using System.Windows;


using Size=System.Windows.Size;

namespace Telranix.AldeTro.DesignSurface.Adorners
{
    public class PenAdorner : Adorner, IWeakEventListener
    {
        private PrintView _view;
        private PrintViewModel _viewModel;

        /// <summary>
        /// Holds the selected elements that are both IPathElement and Base2DElement, rebuilt on
        /// each selection change; OnRender draws only these.
        /// </summary>
        private List<Base2DElement> _selection = new List<Base2DElement>();

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PenAdorner(PrintView view, UIElement adornedElement)
            : base(adornedElement)
        {
            // Hit testing is turned off so mouse input passes through the overlay to the artboard
            // beneath it.
            IsHitTestVisible = false;

            _view = view;

            _viewModel = _view.ViewModel;
            _viewModel.SelectionChanged += _viewModel_SelectionChanged;
            // Selecting individual points or segments does not change _selection, so this handler
            // only asks for a redraw.
            _viewModel.PathPartSelectionSet.Changed += PathPartSelectionSet_Changed;
        }

        private void PathPartSelectionSet_Changed(object sender, EventArgs e)
        {
            InvalidateVisual();
        }

        private void _viewModel_SelectionChanged(object sender, EventArgs e)
        {
            _selection.Clear();
            // Clearing and refilling keeps the same list instance; the two OfType calls keep only
            // elements that are path elements and also Base2DElements, dropping other selected
            // items.
            _selection.AddRange(_viewModel.ElementSelectionSet.Selection.OfType<IPathElement>().OfType<Base2DElement>());

            InvalidateVisual();
        }
        #endregion

        #region DependencyProperties

        #region LastTangent
        /// <summary>
        /// This vector is added to the figure's last drawn anchor, in the same transformed
        /// coordinates as the drawn markers; a zero vector hides the tangent handle, and
        /// AffectsRender makes any change redraw the overlay.
        /// </summary>
        public static readonly DependencyProperty LastTangentProperty =
            DependencyProperty.Register("LastTangent", typeof(Vector), typeof(PenAdorner),
                new FrameworkPropertyMetadata(new Vector(), FrameworkPropertyMetadataOptions.AffectsRender));

        public Vector LastTangent
        {
            get { return (Vector)GetValue(LastTangentProperty); }
            set { SetValue(LastTangentProperty, value); }
        }

        #endregion

        #region PathEditContext
        /// <summary>
        /// Supplies the figure and segment indices being edited; OnRender reads them only for the
        /// element equal to EditingElement.
        /// </summary>
        public static readonly DependencyProperty PathEditContextProperty =
            DependencyProperty.Register("PathEditContext", typeof(PathEditContext), typeof(PenAdorner),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public PathEditContext PathEditContext
        {
            get { return (PathEditContext)GetValue(PathEditContextProperty); }
            set { SetValue(PathEditContextProperty, value); }
        }
        #endregion

        #region EditingElement
        /// <summary>
        /// This is the element whose figure PathEditContext points into; only that element gets a
        /// highlighted segment and a tangent handle.
        /// </summary>
        public static readonly DependencyProperty EditingElementProperty =
            DependencyProperty.Register("EditingElement", typeof(Base2DElement), typeof(PenAdorner),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public Base2DElement EditingElement
        {
            get { return (Base2DElement)GetValue(EditingElementProperty); }
            set { SetValue(EditingElementProperty, value); }
        }
        #endregion

        #endregion

        #region OnRender
        protected override void OnRender(DrawingContext dc)
        {
            // Dividing by the zoom keeps markers a fixed screen size: at zoom 2, dsx is 0.5, so an
            // 8*dsx square spans 4 document units, which is 8 pixels on screen.
            double dsx = 1 / _view.Artboard.Zoom;

            // Both pens scale the same way, giving 1-pixel outlines and a 3-pixel highlight for
            // the edited segment; deselected.Brush also fills selected markers.
            Pen deselected = new Pen(Brushes.Green, 1 / _view.Artboard.Zoom);
            Pen selected = new Pen(Brushes.Green, 3 / _view.Artboard.Zoom);

            var psis = _viewModel.PathPartSelectionSet;

            foreach (var e in _selection)
            {
                // Elements for which the pen tool offers no scene-path target are skipped
                // entirely.
                PathEditorTarget augmentedpath = PenTool.GetPathEditorTarget(e, PathType.ScenePath);

                var rendertransform = e.GetEffectiveRenderTransform();

                if (augmentedpath != null)
                {
                    var pathparts = psis.GetSelectionByElement(e, augmentedpath.PathType);
                    // Builds one BitArray per figure, indexed by point index, where a set bit
                    // means that point is drawn as selected.
                    var bitarrays = GetBitArrays(augmentedpath.PathGeometry, pathparts);

                    // The whole outline is drawn with the thin pen before any marker, so the
                    // markers sit on top of it.
                    dc.DrawGeometry(null, deselected,
                        GeometryHelper.TransformGeometry(augmentedpath.PathGeometry, new MatrixTransform(rendertransform))
                        );

                    var figcount = augmentedpath.PathGeometry.Figures.Count;

                    for (int i = 0; i < figcount; i++)
                    {
                        // True only for the figure at PathEditContext.FigureIndex of the element
                        // that equals EditingElement.
                        bool iseditingfigure = EditingElement == e && PathEditContext.FigureIndex == i;
                        PathFigure figure = augmentedpath.PathGeometry.Figures[i];

                        int ptcount = PathFigureHelper.GetPointCount(figure);

                        // ptindex follows the bit arrays' point numbering: the start point is 0, a
                        // line segment adds one point, and a Bezier segment adds three (Point1,
                        // Point2, Point3).
                        int ptindex = 0;

                        var figurebits = bitarrays[i];

                        // expt holds the previous anchor in adorner coordinates; each segment
                        // draws from it and then moves it to the segment's end point.
                        Point expt = rendertransform.Transform(figure.StartPoint);

                        // The circle's radius 4√2·dsx is half the diagonal of the 8·dsx square
                        // drawn next, so the start point shows as a square inside a circle through
                        // its corners.
                        dc.DrawEllipse(figurebits[ptindex] ? deselected.Brush : Brushes.White, deselected, expt, 4 * Math.Sqrt(2) * dsx, 4 * Math.Sqrt(2) * dsx);

                        dc.DrawRectangle(figurebits[ptindex] ? deselected.Brush : Brushes.White, deselected, new Rect(expt.X - 4 * dsx, expt.Y - 4 * dsx, 8 * dsx, 8 * dsx));
                        ptindex++;

                        int segindex = 0;

                        foreach (var segment in figure.Segments)
                        {
                            bool hasanchor = false;

                            if (EditingElement != null && PathEditContext != null)
                            {
                                // A segment is highlighted only when its index equals
                                // PathEditContext.SegmentIndex inside the editing figure.
                                hasanchor = iseditingfigure && PathEditContext.SegmentIndex == segindex;
                            }

                            bool hasedit = hasanchor;

                            if (segment is LineSegment)
                            {
                                var lsegment = (LineSegment)segment;

                                Point locpt = rendertransform.Transform(lsegment.Point);

                                if (hasedit)
                                {
                                    // The edited line segment is redrawn with the thick pen from
                                    // the previous anchor to its end point.
                                    dc.DrawLine(selected, expt, locpt);
                                }

                                dc.DrawRectangle(figurebits[ptindex] ? deselected.Brush : Brushes.White, deselected, new Rect(locpt.X - 4 * dsx, locpt.Y - 4 * dsx, 8 * dsx, 8 * dsx));
                                ptindex++;

                                expt = locpt;
                            }
                            else if (segment is BezierSegment)
                            {
                                bool iscontrolselected;

                                var bsegment = (BezierSegment)segment;

                                var pt1 = rendertransform.Transform(bsegment.Point1);
                                var pt2 = rendertransform.Transform(bsegment.Point2);
                                var pt3 = rendertransform.Transform(bsegment.Point3);

                                // This is Point3's bit, the segment's end anchor; it picks the
                                // anchor square's fill and whether the next segment's outgoing
                                // handle is shown.
                                iscontrolselected = figurebits[ptindex +2];

                                if (hasedit)
                                {
                                    // The edited curve alone is rebuilt as an unfilled, unclosed
                                    // figure starting at the previous anchor, so it can be stroked
                                    // thicker than the rest of the path.
                                    StreamGeometry sg = new StreamGeometry();
                                    using (StreamGeometryContext ctx = sg.Open())
                                    {
                                        ctx.BeginFigure(expt, false, false);
                                        ctx.BezierTo(pt1, pt2, pt3, true, false);
                                    }

                                    dc.DrawGeometry(null, selected, sg);
                                }

                                if (hasedit)
                                {
                                    // Handles are drawn only for the edited segment, and only when
                                    // they don't coincide with their anchor: Point1 hangs off the
                                    // previous anchor, and Point2 hangs off Point3.
                                    if (!Tolerances.IsClose(expt, pt1))
                                    {
                                        dc.DrawEllipse(figurebits[ptindex] ? deselected.Brush : Brushes.White, deselected, pt1, 3*dsx, 3*dsx);
                                        dc.DrawLine(deselected, expt, pt1);
                                    }

                                    if (!Tolerances.IsClose(pt2, pt3))
                                    {
                                        dc.DrawLine(deselected, pt2, pt3);
                                        dc.DrawEllipse(figurebits[ptindex +1] ? deselected.Brush : Brushes.White, deselected, pt2, 3*dsx, 3*dsx);
                                    }
                                }

                                dc.DrawRectangle(iscontrolselected ? deselected.Brush : Brushes.White, deselected, new Rect(pt3.X - 4*dsx, pt3.Y - 4*dsx, 8*dsx, 8*dsx));

                                // A selected anchor also shows the following Bezier segment's
                                // Point1 handle; its bit is ptindex + 3 because the next segment's
                                // points start right after this segment's three.
                                if (iscontrolselected)
                                {
                                    var idx = figure.Segments.IndexOf(segment);

                                    // The bounds check skips this step when the segment is the
                                    // figure's last one.
                                    if (idx + 1 < figure.Segments.Count)
                                    {
                                        var nsegment = figure.Segments[idx + 1] as BezierSegment;
                                        if (nsegment != null)
                                        {
                                            var npt1 = rendertransform.Transform(nsegment.Point1);

                                            dc.DrawLine(deselected, pt3, npt1);
                                            dc.DrawEllipse(figurebits[ptindex + 3] ? deselected.Brush : Brushes.White, deselected, npt1, 3*dsx, 3*dsx);
                                        }
                                    }
                                }

                                // Advance past Point1, Point2 and Point3, and make Point3 the
                                // anchor for the next segment.
                                ptindex += 3;
                                expt = pt3;
                            }
                            else
                            {
                                // Segment types other than line and Bezier have no point layout
                                // here, so they stop the render with an ArgumentException.
                                throw new ArgumentException("segment", "segment type must be LineSegment or BezierSegment.");
                            }

                            segindex++;
                        }

                        // After the last segment, the editing figure gets a tangent handle from
                        // its final anchor to that anchor plus LastTangent, unless the vector is
                        // within tolerance of zero.
                        if (iseditingfigure && !Tolerances.IsZero(LastTangent))
                        {
                            Point pt = expt + LastTangent;
                            dc.DrawLine(deselected, expt, pt);
                            dc.DrawEllipse(Brushes.White, deselected, pt, 3 * dsx, 3 * dsx);
                        }
                    }
                }
            }
        }
        #endregion

        #region IWeakEventListener Members
        /// <summary>
        /// The adorner registers with no weak event manager here and reports any delivered event as
        /// unhandled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            return false;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Builds one bit per point index for each figure of path, marking what pathParts selects.
        /// A PathPoint part marks its own index, while a segment part marks its PartIndex plus the
        /// point at the segment's other end.
        /// </summary>
        private List<BitArray> GetBitArrays(PathGeometry path, ICollection<PathPart> pathParts)
        {
            List<BitArray> ret = new List<BitArray>(path.Figures.Count);

            for (int i = 0; i < path.Figures.Count; i++)
            {
                // Each array has one slot more than the figure's point count; for really closed
                // figures, the trailing slot is tied to slot 0 at the end.
                ret.Add(new BitArray(PathFigureHelper.GetPointCount(path.Figures[i]) + 1, false));
            }

            foreach (var part in pathParts)
            {
                var ppt = part as PathPoint;
                if (ppt != null)
                {
                    ret[ppt.FigureIndex][ppt.PartIndex] = true;
                }
                else
                {
                    var pseg = part as PathSegment2;
                    if (pseg != null)
                    {
                        ret[pseg.FigureIndex][pseg.PartIndex] = true;

                        var figure = path.Figures[part.FigureIndex];
                        // In a closed figure, the segment part with PartIndex 0 gets its second
                        // mark counted back from the end of the figure rather than from index 0.
                        if (figure.IsClosed && part.PartIndex == 0)
                        {
                            int pointcount = PathFigureHelper.GetPointCount(figure);
                            int closecount = 1;
                            if (PathFigureHelper.IsCloseSegmentDegenerate(figure))
                            {
                                closecount = PathSegmentHelper.GetPointCount(figure.Segments[figure.Segments.Count - 1]);
                            }
                            // With closecount 1 the last point is marked; when
                            // IsCloseSegmentDegenerate holds, the mark steps back by the last
                            // segment's point count instead, e.g. 10 points and a final Bezier of
                            // 3 mark index 7.
                            ret[pseg.FigureIndex][pointcount - closecount] = true;
                        }
                        else
                        {
                            int segmentpointindex;
                            int segindex = PathFigureHelper.GetSegmentIndexFromPointIndex(figure, part.PartIndex, out segmentpointindex);
                            int segpointcount = PathSegmentHelper.GetPointCount(figure.Segments[segindex]);
                            // The second mark lies segpointcount points before PartIndex: a Bezier
                            // segment of 3 points at PartIndex 7 marks 4, and a line at 5 marks 4;
                            // a negative result is not marked.
                            int previndex = pseg.PartIndex - segpointcount;
                            if (previndex >= 0)
                            {
                                ret[pseg.FigureIndex][previndex] = true;
                            }
                        }
                    }
                }
            }


            for (int i = 0; i < path.Figures.Count; i++)
            {
                if (PathFigureHelper.IsReallyClosed(path.Figures[i]))
                {
                    var bitarray = ret[i];

                    // OR-ing in both directions leaves slot 0 and the trailing slot equal, set if
                    // either was, so a really closed figure's shared start and end show one state.
                    bitarray[bitarray.Length - 1] |= bitarray[0];
                    bitarray[0] |= bitarray[bitarray.Length - 1];
                }
            }


            return ret;
        }
        #endregion
    }
}
