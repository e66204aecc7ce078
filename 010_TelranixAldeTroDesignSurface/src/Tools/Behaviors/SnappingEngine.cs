/*
 * Snaps a rectangle on the design surface to nearby guide lines. Start collects snap lines from
 * the container's edges and centre, from a zone's safe-area and custom guides, and from the bounds
 * of sibling elements. SnapRect measures the requested edges and centres of a rectangle against
 * those lines, returns the correction to the closest ones, and passes the matched lines to the
 * print view's adorner. Stop clears the lines; before Start, or after Stop, SnapRect and SnapPoint
 * return a zero vector.
 */
using System.Collections.Generic;
using System.Linq;
using Telranix.DesignSurface.Tools;
using Telranix.Core;
using System.Windows;
using System;
using Telranix.AldeTro.DesignSurface.Views;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.DesignSurface;


namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors
{
	public class SnappingEngine : ISnappingEngine
	{
        public SnappingEngine() 
		{ 
			IsEnabled = true;
		}

		// properties

		public bool IsEnabled { get; set; }

		// services

        public Vector SnapPoint(Point point)
        {
            return SnapPoint(point, EdgeFlags.All);
        }

        /// <summary>
        /// The engine counts as started once Start has stored a tool context; Stop clears that
        /// context.
        /// </summary>
        public bool IsStarted
		{
			get
			{
				return _toolContext != null;
			}
		}

		public Vector SnapRect(Rect rect, EdgeFlags edgeFlags)
		{
			if (!IsEnabled || !IsStarted) { return new Vector(); }

            bool hasLeftRightSnapping = false;
            bool hasTopBottomSnapping = false;
            // Each axis starts at the scaled threshold and takes a found distance only when it is
            // smaller than that threshold; otherwise the axis ends at 0.
            var adjustment = new Vector(ScaledSnapThreshold, ScaledSnapThreshold);
			var resultSnapLines = new List<SnapLine>();

            // Every distance starts at double.MaxValue, which is also the value
            // GetClosestSnapLines returns when no line is within the threshold. An edge that is
            // not requested, or that finds nothing, therefore never wins its axis.
            var smallestAdjustmentX = double.MaxValue;
            var smallestAdjustmentY = double.MaxValue;

            var smallestSignedXDistance1 = double.MaxValue;
            var smallestSignedXDistance3 = double.MaxValue;

            var smallestSignedYDistance1 = double.MaxValue;
            var smallestSignedYDistance3 = double.MaxValue;

            var leftResultSnapLines = new List<SnapLine>();
            var topResultSnapLines = new List<SnapLine>();
            var rightResultSnapLines = new List<SnapLine>();
            var bottomResultSnapLines = new List<SnapLine>();
            var verticalResultSnapLines = new List<SnapLine>();
            var horizontalResultSnapLines = new List<SnapLine>();

            // Vertical lines are matched against the left edge, right edge and horizontal centre;
            // horizontal lines are matched against the top edge, bottom edge and vertical middle.
            if ((edgeFlags & EdgeFlags.LeftEdge) != 0)
            {
                leftResultSnapLines = GetClosestSnapLines(
                    rect.TopLeft,
                    rect.BottomLeft,
                    SnapLineOrientation.Vertical,
                    SnapLineLocation.LeftOrTop,
                    out smallestAdjustmentX);
            }
     
            if ((edgeFlags & EdgeFlags.RightEdge) != 0)
            {
                rightResultSnapLines = GetClosestSnapLines(
                    rect.TopRight,
                    rect.BottomRight,
                    SnapLineOrientation.Vertical,
                    SnapLineLocation.RightOrBottom,
                    out smallestAdjustmentY);
            }
            
            if ((edgeFlags & EdgeFlags.TopEdge) != 0)
            {
                topResultSnapLines = GetClosestSnapLines(
                    rect.TopLeft,
                    rect.TopRight,
                    SnapLineOrientation.Horizontal,
                    SnapLineLocation.LeftOrTop,
                    out smallestSignedXDistance3);
            }

            if ((edgeFlags & EdgeFlags.BottomEdge) != 0)
            {
                bottomResultSnapLines = GetClosestSnapLines(
                    rect.BottomLeft,
                    rect.BottomRight,
                    SnapLineOrientation.Horizontal,
                    SnapLineLocation.RightOrBottom,
                    out smallestSignedYDistance3);
            }

            // A centre line is checked only when both edges of that axis are requested.
            if ((edgeFlags & EdgeFlags.LeftEdge) != 0

                && (edgeFlags & EdgeFlags.RightEdge) != 0)
            {
                verticalResultSnapLines = GetClosestSnapLines(
                    rect.TopCenter(),
                    rect.BottomCenter(),
                    SnapLineOrientation.Vertical,
                    SnapLineLocation.CenterOrMiddle,
                    out smallestSignedXDistance1);
            }

            if ((edgeFlags & EdgeFlags.TopEdge) != 0

                && (edgeFlags & EdgeFlags.BottomEdge) != 0)
            {
                horizontalResultSnapLines = GetClosestSnapLines(
                    rect.MiddleLeft(),
                    rect.MiddleRight(),
                    SnapLineOrientation.Horizontal,
                    SnapLineLocation.CenterOrMiddle,
                    out smallestSignedYDistance1);
            }

            double smallestAdjustment1;
            double smallestAdjustment2;
            // Left competes with centre, then the winner competes with right; top, middle and
            // bottom are handled the same way. Example: left at 3 and centre at -2 give -2 with
            // the centre's lines; a right edge also at -2 then ties and its lines are added.
            var verticalAdjustedLines = ChooseAdjustment(
                                                leftResultSnapLines,
                                                smallestAdjustmentX,
                                                verticalResultSnapLines,
                                                smallestSignedXDistance1,
                                                out smallestAdjustment1);

            verticalAdjustedLines = ChooseAdjustment(
                verticalAdjustedLines,
                smallestAdjustment1,
                rightResultSnapLines,
                smallestAdjustmentY,                                 
                out smallestAdjustment1);

            var horizontalAdjustedLines = ChooseAdjustment(
                topResultSnapLines,
                smallestSignedXDistance3,
                horizontalResultSnapLines,
                smallestSignedYDistance1,
                out smallestAdjustment2);

            horizontalAdjustedLines = ChooseAdjustment(
                horizontalAdjustedLines,
                smallestAdjustment2,
                bottomResultSnapLines,
                smallestSignedYDistance3,
                out smallestAdjustment2);
            
            resultSnapLines.AddRange(verticalAdjustedLines);
            resultSnapLines.AddRange(horizontalAdjustedLines);
            
            // This check also turns a remaining double.MaxValue into a zero adjustment for that
            // axis.
            if (Math.Abs(smallestAdjustment1) < Math.Abs(adjustment.X))
            {
                adjustment.X = smallestAdjustment1;
                hasLeftRightSnapping = true;
            }

            if (Math.Abs(smallestAdjustment2) < Math.Abs(adjustment.Y))
            {
                adjustment.Y = smallestAdjustment2;
                hasTopBottomSnapping = true;
            }

            if (!hasLeftRightSnapping)
            {
                adjustment.X = 0;
            }

            if (!hasTopBottomSnapping)
            {
                adjustment.Y = 0;
            }

            // show adorner
            if (_toolContext.View is PrintView && (_toolContext.View as PrintView).SnapLineAdorner != null)
            {
                var newRect = rect;
                newRect.Offset(adjustment.X, adjustment.Y);
                (_toolContext.View as PrintView).SnapLineAdorner.UpdateSnapLines(newRect, resultSnapLines);
            }

            return adjustment;
		}

        /// <summary>
        /// Returns the lines of whichever distance is smaller in magnitude. When the two distances
        /// are equal within DistanceTolerance, both lists are returned and the first distance is
        /// reported. With both at double.MaxValue, the result is an empty list and double.MaxValue.
        /// </summary>
        private List<SnapLine> ChooseAdjustment(
                                    List<SnapLine> list1, double adjustment1, 
                                    List<SnapLine> list2, double adjustment2,
                                    out double adjustment)
        {                                    
            var lines = new List<SnapLine>();
            adjustment = adjustment1;

            if (Math.Abs(adjustment1 - adjustment2) < Tolerances.DistanceTolerance)
            {
                lines.AddRange(list1);
                lines.AddRange(list2);
            }
            else if (Math.Abs(adjustment1) < Math.Abs(adjustment2))
            {
                lines.AddRange(list1);
            }
            else
            {
                lines.AddRange(list2);
                adjustment = adjustment2;
            }

            return lines;
        }

		/// <summary>
		/// Finds the snap lines of one orientation that are closest to one edge of the target, and
		/// reports their signed distance through adjustment. The distance is measured from
		/// lineStart only; both endpoints are used for the range-overlap test. When no line is
		/// inside the scaled threshold, the method returns an empty list and double.MaxValue.
		/// </summary>
		private List<SnapLine> GetClosestSnapLines(
			Point lineStart,
			Point lineEnd,
			SnapLineOrientation orientation,
            SnapLineLocation location,
			out double adjustment)
		{
            double snapThreshold = ScaledSnapThreshold;
			var resultSnapLines = new List<SnapLine>();
            double smallestSignedDistance = double.MaxValue;

			foreach (var snapLine in _snapLines)
			{
                if (snapLine.Orientation != orientation)
                {
                    continue;
                }

                bool checkSnapLine = false;
                double offset = 0;

                // At the same location, a non-container line is always considered. Any line whose
                // range overlaps the edge is also considered, with the padding offset, which is 0
                // while defaultPadding is 0. Centre lines only ever match centre lines.
                if (snapLine.Location == location)
                {
                    if (snapLine.IsContainerLine == false)
                    {
                        checkSnapLine = true;
                    }

                    if (snapLine.RangeOverlaps(lineStart, lineEnd))
                    {
                        offset = location == SnapLineLocation.RightOrBottom ? -defaultPadding : location == SnapLineLocation.LeftOrTop ? defaultPadding : 0;
                        checkSnapLine = true;
                    }
                }
                else if (((snapLine.Location == SnapLineLocation.LeftOrTop
                        && location == SnapLineLocation.RightOrBottom)
                    || (snapLine.Location == SnapLineLocation.RightOrBottom
                        && location == SnapLineLocation.LeftOrTop)))
                {
                    // A left or top edge can also match a neighbour's right or bottom line, and
                    // the reverse, but only when their ranges overlap. The measured distance is
                    // then shifted by defaultMargin, negatively for a right or bottom edge.
                    if (snapLine.RangeOverlaps(lineStart, lineEnd))
                    {
                        offset = location == SnapLineLocation.RightOrBottom ? -defaultMargin : location == SnapLineLocation.LeftOrTop ? defaultMargin : 0;
                        checkSnapLine = true;
                    }
                }


                if (checkSnapLine)
                {
                    double signedDistance = snapLine.GetSignedDistance(lineStart);
                    // The offset is kept only when it brings the line closer. Example: distance 3
                    // with offset -4 gives -1, which is used; distance -3 with offset -4 gives -7,
                    // so -3 is used and the recorded offset becomes 0.
                    if (offset != 0)
                    {
                        // check if it's not actually farther away...
                        var tmpsignedDistance = snapLine.GetSignedDistance(lineStart) + offset;
                        if (Math.Abs(tmpsignedDistance) >= Math.Abs(signedDistance))
                        {
                            offset = 0;
                        }
                        else
                        {
                            signedDistance = tmpsignedDistance;
                        }
                    }

                    // check direction, look for the closest snap point
                    if (Math.Abs(signedDistance) <= snapThreshold
                        && Math.Abs((double)signedDistance) < Math.Abs((double)smallestSignedDistance))
                    {
                        // A line that is strictly closer and within the threshold becomes the new
                        // best, and earlier matches are discarded.
                        smallestSignedDistance = signedDistance;
                        resultSnapLines.Clear();
                    }

                    // Every line equal to the current best within DistanceTolerance is kept, so
                    // all equally close lines are returned. Each kept SnapLine object is updated
                    // in place with the edge location and offset it matched.
                    if (Math.Abs((double)(signedDistance - smallestSignedDistance)) < Tolerances.DistanceTolerance)
                    {
                        snapLine.LocationRelativeToTarget = location;
                        snapLine.OffsetRelativeToTarget = offset;
                        resultSnapLines.Add(snapLine);
                    }
                }
			}
			
			adjustment = smallestSignedDistance;
            return resultSnapLines;
		}

		/// <summary>
		/// Applies one snap line to a running search. It measures the offset distance from p1; a
		/// line within the threshold and closer than the best clears resultSnapLines, and lines
		/// equal to the best within 1e-06 are added. The caller must use the returned value,
		/// because smallestSignedDistance is passed by value.
		/// </summary>
		private double CheckForCloserSnapLine(
			Point p1,
            SnapLineLocation location,
			double snapThreshold,
			List<SnapLine> resultSnapLines,
			double smallestSignedDistance,
            SnapLine snapLine,
            double offset)
		{
			var signedDistanceToLine = snapLine.GetSignedDistance(p1) + offset;
			var distanceToLine = Math.Abs(signedDistanceToLine);
			if (distanceToLine <= snapThreshold)
			{
				if (distanceToLine < Math.Abs(smallestSignedDistance))
				{
					smallestSignedDistance = signedDistanceToLine;
					resultSnapLines.Clear();
				}

				if (Math.Abs((double)(signedDistanceToLine - smallestSignedDistance)) < 1E-06)
				{
                    snapLine.LocationRelativeToTarget = location;
                    snapLine.OffsetRelativeToTarget = offset;
					resultSnapLines.Add(snapLine);
				}
			}

			return smallestSignedDistance;
		}
		
		/// <summary>
		/// A point is treated as a zero-size rectangle, so its left, right and centre all lie at
		/// the same x, and likewise for y.
		/// </summary>
		public Vector SnapPoint(Point point, EdgeFlags edgeFlags)
		{
			var rect = new Rect(point, new Size(0, 0));
			return SnapRect(rect, edgeFlags);
		}

		/// <summary>
		/// Adds three lines for each chosen axis, at the rectangle's start edge, centre and end
		/// edge, each tagged with isContainer.
		/// </summary>
		private void AddSnapLines(Rect rect, bool isContainer, bool leftRight, bool topBottom)
		{
            if (leftRight)
            {
			    _snapLines.Add(new SnapLine(rect.TopLeft, rect.BottomLeft, SnapLineOrientation.Vertical, SnapLineLocation.LeftOrTop, isContainer));
                _snapLines.Add(new SnapLine(rect.TopCenter(), rect.BottomCenter(), SnapLineOrientation.Vertical, SnapLineLocation.CenterOrMiddle, isContainer));
                _snapLines.Add(new SnapLine(rect.TopRight, rect.BottomRight, SnapLineOrientation.Vertical, SnapLineLocation.RightOrBottom, isContainer));
            }

            if (topBottom)
            {
                _snapLines.Add(new SnapLine(rect.TopLeft, rect.TopRight, SnapLineOrientation.Horizontal, SnapLineLocation.LeftOrTop, isContainer));
                _snapLines.Add(new SnapLine(rect.MiddleLeft(), rect.MiddleRight(), SnapLineOrientation.Horizontal, SnapLineLocation.CenterOrMiddle, isContainer));
                _snapLines.Add(new SnapLine(rect.BottomLeft, rect.BottomRight, SnapLineOrientation.Horizontal, SnapLineLocation.RightOrBottom, isContainer));
			}
		}

		/// <summary>
		/// The foreach casts every ignored element to Base2DElement, while the target is converted
		/// with as, so a target of another type becomes null and the active insertion point is used
		/// as the container.
		/// </summary>
		public void Start (ToolBehaviorContext toolContext, SceneElement targetElement, IList<SceneElement> ignoredElements)
		{
            var elements = new List<ViewModels.Base2DElement>();
            foreach (ViewModels.Base2DElement element in ignoredElements)
            {
                elements.Add(element);
            }

            this.Start(toolContext, targetElement as ViewModels.Base2DElement, elements);
	    }

		public void Start(ToolBehaviorContext toolContext, ViewModels.Base2DElement targetElement, IList<ViewModels.Base2DElement> ignoredElements)
		{
			// The previous session is stopped first because Start only adds to _snapLines and
			// never replaces them.
			if (IsStarted)
			{
				Stop();
			}

			_toolContext = toolContext;
			_container = targetElement != null ? targetElement.ParentNode : toolContext.View.ViewModel.ActiveSceneInsertionPoint;

            if (_container != null)
            {
                // All lines use the container's own coordinates: its rectangle starts at (0,0),
                // and siblings use their bounds in the parent.
                var rect = new Rect(0, 0, (_container as ISurfaceElement).Width, (_container as ISurfaceElement).Height);
                this.AddSnapLines(rect, true, true, true);

                var zone = _container as ZoneElement;

                if (zone != null)
                {
                    // Each safe-area guide combines the safe area and the bleed area on its side.
                    // Example: safe left 10 and bleed left 5 put a vertical line at x = 15; right
                    // values of 10 and 5 put one at Width - 15.
                    var thickness = zone.SafeArea;
                    var zoneSafeArea = new Thickness(
                        thickness.Left + zone.BleedArea.Left,
                        zone.SafeArea.Top + zone.BleedArea.Top,
                        zone.SafeArea.Right + zone.BleedArea.Right,
                        zone.SafeArea.Bottom + zone.BleedArea.Bottom);

                    // snap lines signaling the safe area
                    if (zoneSafeArea.Left > 0)
                    {
                        var p1 = rect.TopLeft;
                        var p2 = rect.BottomLeft;
                        p1.X += zoneSafeArea.Left;
                        p2.X += zoneSafeArea.Left;
                        _snapLines.Add(new SnapLine(p1, p2, SnapLineOrientation.Vertical, SnapLineLocation.LeftOrTop, true));
                    }

                    if (zoneSafeArea.Top > 0)
                    {
                        var p1 = rect.TopLeft;
                        var p2 = rect.TopRight;
                        p1.Y += zoneSafeArea.Top;
                        p2.Y += zoneSafeArea.Top;
                        _snapLines.Add(new SnapLine(p1, p2, SnapLineOrientation.Horizontal, SnapLineLocation.LeftOrTop, true));
                    }

                    if (zoneSafeArea.Right > 0)
                    {
                        var p1 = rect.TopRight;
                        var p2 = rect.BottomRight;
                        p1.X -= zoneSafeArea.Right;
                        p2.X -= zoneSafeArea.Right;
                        _snapLines.Add(new SnapLine(p1, p2, SnapLineOrientation.Vertical, SnapLineLocation.RightOrBottom, true));
                    }

                    if (zoneSafeArea.Bottom > 0)
                    {
                        var p1 = rect.BottomLeft;
                        var p2 = rect.BottomRight;
                        p1.Y -= zoneSafeArea.Bottom;
                        p2.Y -= zoneSafeArea.Bottom;
                        _snapLines.Add(new SnapLine(p1, p2, SnapLineOrientation.Horizontal, SnapLineLocation.RightOrBottom, true));
                    }


                    // Each custom guide is added twice, once as a left/top line and once as a
                    // right/bottom line, so both the leading and the trailing edge of the target
                    // can match it under the same-location rule.
                    foreach (double absciss in zone.VerticalSnapLines)
                    {
                        double adbscissAsDouble = (double)absciss;
                        var p1 = rect.TopLeft;
                        var p2 = rect.BottomLeft;
                        p1.X += adbscissAsDouble;
                        p2.X += adbscissAsDouble;
                        _snapLines.Add(new SnapLine(p1, p2, SnapLineOrientation.Vertical, SnapLineLocation.LeftOrTop, true));
                        _snapLines.Add(new SnapLine(p1, p2, SnapLineOrientation.Vertical, SnapLineLocation.RightOrBottom, true));
                    }

                    foreach (double ordinate in zone.HorizontalSnapLines)
                    {
                        double ordinateAsDouble = (double)ordinate;
                        var p1 = rect.TopLeft;
                        var p2 = rect.TopRight;
                        p1.Y += ordinateAsDouble;
                        p2.Y += ordinateAsDouble;
                        _snapLines.Add(new SnapLine(p1, p2, SnapLineOrientation.Horizontal, SnapLineLocation.LeftOrTop, true));
                        _snapLines.Add(new SnapLine(p1, p2, SnapLineOrientation.Horizontal, SnapLineLocation.RightOrBottom, true));
                    }
                }
            }

            // With no container, the session counts as started but holds no lines, so SnapRect
            // returns zero adjustments.
            if (_container == null)
            {
                return;
            }
			
			foreach (ViewModels.Base2DElement element in _container.Children)
			{
				if (ignoredElements == null || !ignoredElements.Contains(element))
				{
					// Only siblings rotated by a whole multiple of 90 degrees and not skewed add
					// lines. Example: 180 gives 0 and qualifies; 60 gives 60, which is reduced to
					// 15 and skipped; any remainder above 45 is reduced by 45 and so never reaches
					// zero.
					var rotationMod = element.Rotation % 90;
					if (rotationMod > 45)
					{
						rotationMod = rotationMod - 45;
					}
					if (Math.Abs(rotationMod).IsZero() && element.SkewX.IsZero() && element.SkewY.IsZero())
					{
                        // Sibling lines are not container lines, so same-location matches with
                        // them need no range overlap.
                        var rect = element.GetBoundsInParent();
						AddSnapLines(rect, false, true, true);
					}
				}
			}
        }
        
        public void Stop()
		{
			// Clearing the context makes IsStarted false and the threshold double.MaxValue until
			// the next Start.
			_toolContext = null;
			_snapLines.Clear();
            _container = null;
		}

		/// <summary>
		/// The 8-unit threshold is divided by the view zoom: at zoom 2 a line must be within 4
		/// units, and at zoom 0.5 within 16.
		/// </summary>
		private double ScaledSnapThreshold
		{
			get
			{
                if (_toolContext != null)
                {
                    return SnapThreshold / _toolContext.View.Zoom;
                }
                else
                {
                    return double.MaxValue;
                }
			}
		}

		private ToolBehaviorContext _toolContext;
        private SceneElement _container;
        private List<SnapLine> _snapLines = new List<SnapLine>();
		private const double GridSpacing = 16; //not used at the moment
		private const double SnapThreshold = 8;
        /// <summary>
        /// defaultMargin is applied against a neighbour's opposite edge and defaultPadding against
        /// a same-side edge; with padding at 0, same-side matches line up exactly.
        /// </summary>
        private double defaultMargin = 4;
        private double defaultPadding = 0;
	}
}
