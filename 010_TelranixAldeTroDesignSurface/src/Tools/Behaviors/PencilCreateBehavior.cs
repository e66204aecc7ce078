/*
 * A freehand drawing tool. Dragging records pointer positions and draws a thin polyline as
 * feedback. Releasing smooths the points into a Catmull-Rom path that becomes a new, selected path
 * element inside one undo transaction.
 */
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.ViewModels;
using System.Windows;
using System.Windows.Media;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors
{
	public class PencilCreateBehavior : PathCreateBehavior
	{
		private static readonly double FittingDistanceTolerance = 10.0;

		private PointCollection _points;

		public PencilCreateBehavior(ToolBehaviorContext toolContext) : base(toolContext)
		{
		}

		protected override bool OnButtonDown(Point position)
		{
			_points = new PointCollection();
			_points.Add(position);
			return true;
		}

		protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
		{
			// A point is kept only when it lies more than 1.2 screen pixels from the last one; at
			// zoom 2 that is 0.6 document units. The whole polyline is redrawn each time with a
			// pen 1/Zoom thick, so it stays one pixel wide.
			if (_points[_points.Count - 1].Distance(dragCurrentPosition) > 1.2 / ActiveView.Zoom)
			{
				_points.Add(dragCurrentPosition);
				DrawingContext drawingContext = OpenFeedback();
				StreamGeometry streamGeometry = new StreamGeometry();
				using (StreamGeometryContext streamGeometryContext = streamGeometry.Open())
				{
					streamGeometryContext.BeginFigure(_points[0], false, false);
					for (int i = 1; i < _points.Count; i++)
					{
						streamGeometryContext.LineTo(_points[i], true, true);
					}
				}
				drawingContext.DrawGeometry(null, new Pen(Brushes.Black, 1 / ActiveView.Zoom), streamGeometry);
				CloseFeedback();
			}
			return true;
		}

		protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
		{
			ClearFeedback();
			bool isClosed = false;
			// The simplification tolerance also scales with zoom. The stroke closes only when at
			// least four points remain and the squared end-to-end distance is within CloseDistance
			// divided by Zoom squared.
			PointCollection pointCollection = GeometryHelper.Simplify(_points, FittingDistanceTolerance / ActiveView.Zoom, 10);
			if (pointCollection.Count >= 4)
			{
				isClosed = (pointCollection[0].DistanceSquared(pointCollection[pointCollection.Count - 1]) <= CloseDistance / (ActiveView.Zoom * ActiveView.Zoom));
			}
			PathGeometry pathGeometry = GeometryHelper.GetPathGeometryFromCatmullRomSpline(pointCollection, 0.16666666666666666, isClosed);
			// A stroke with empty bounds creates no element and opens no transaction.
			if (!pathGeometry.Bounds.IsEmpty)
			{
				EnsureEditTransaction(StringTable.UndoUnit_Pencil);
				PathElement pathElement = CreatePathElement();
				Rect bounds = pathGeometry.Bounds;
				double halfStrokeThickness = pathElement.HalfStrokeThickness;
				// The geometry is shifted so its bounds start at half the stroke width, and the
				// element takes the inflated bounds. Bounds at x 50 and width 100 with a half
				// stroke of 2 give geometry starting at x 2, and an element at 48 that is 104
				// wide.
				pathGeometry.Transform = new TranslateTransform
				{
					X = halfStrokeThickness - bounds.X,
					Y = halfStrokeThickness - bounds.Y
				};
				PathGeometry pathGeometry2 = new PathGeometry();
				pathGeometry2.AddGeometry(pathGeometry);
				bounds.Inflate(halfStrokeThickness, halfStrokeThickness);
				pathElement.PathGeometry = pathGeometry2;
				pathElement.Width = bounds.Width;
				pathElement.Height = bounds.Height;
				pathElement.TranslateX = bounds.X;
				pathElement.TranslateY = bounds.Y;
				ActiveSceneViewModel.ElementSelectionSet.SetSelection(pathElement);
				CommitEditTransaction();
				ActiveSceneViewModel.TrackerHelper.Invalidate();
			}
			return true;
		}
	}
}
