/*
 * Draws the pulsing line that marks where a dragged item will land on the adorned item container.
 * The constructor adds itself to the given layer at once and Dispose removes it. DragDropBehavior
 * toggles IsTopHalf and calls InvalidateVisual as the pointer crosses the item's midpoint.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Telranix.MediaExpert.Browser.Behaviors
{
	public class DropAdorner : Adorner, IDisposable
	{
		private readonly AdornerLayer _adornerLayer;
		private readonly bool _drawHorizontal;
		private readonly Pen _pen;

		internal bool IsTopHalf { get; set; }

		public DropAdorner(bool isTopHalf, bool drawHorizontal, UIElement adornedElement, AdornerLayer adornerLayer, Brush stroke) : base(adornedElement)
		{
			if (adornedElement == null)
				throw new ArgumentNullException("adornedElement");

			if (adornerLayer == null)
				throw new ArgumentNullException("adornerLayer");

			IsTopHalf = isTopHalf;
			_adornerLayer = adornerLayer;
			_drawHorizontal = drawHorizontal;
			_adornerLayer.Add(this);

			// Pulses opacity 0.5 to 1 over half a second, reversing, forever.
			var animateOpacity = new DoubleAnimation(0.5, 1, new Duration(TimeSpan.FromSeconds(0.5)))
			                     	{AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever};

			if (stroke != null)
			{
				// Cloning gives an unfrozen brush, since a frozen brush such as Brushes.Orange
				// cannot be animated.
				var opacityAnimatedBrush = stroke.Clone();

				_pen = new Pen(opacityAnimatedBrush, 2.5);
				_pen.Brush.BeginAnimation(Brush.OpacityProperty, animateOpacity);
			}

			AllowDrop = true;
			// Not hit-testable, so the line never intercepts the drag events meant for the list.
			IsHitTestVisible = false;
		}

		/// <summary>
		/// Vertical line on the left edge for a before drop, on the right edge otherwise.
		/// </summary>
		private Point[] DetermineHorizontalLinePoints()
		{
			var width = AdornedElement.RenderSize.Width;
			var height = AdornedElement.RenderSize.Height;

			Point p1;
			Point p2;

			if (IsTopHalf)
			{
				p1 = new Point(0, 0);
				p2 = new Point(0, height);
			}
			else
			{
				p1 = new Point(width, 0);
				p2 = new Point(width, height);
			}

			return new[] {p1, p2};
		}

		/// <summary>
		/// Line along the top edge for a before drop, along the bottom edge otherwise.
		/// </summary>
		private Point[] DetermineVerticalLinePoints()
		{
			var width = AdornedElement.RenderSize.Width;
			var height = AdornedElement.RenderSize.Height;

			Point p1;
			Point p2;

			if (IsTopHalf)
			{
				p1 = new Point(0, 0);
				p2 = new Point(width, 0);
			}
			else
			{
				p1 = new Point(0, height);
				p2 = new Point(width, height);
			}

			return new[] {p1, p2};
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				_adornerLayer.Remove(this);
		}

		#endregion

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (drawingContext == null)
				throw new ArgumentNullException("drawingContext");

			var linesPoints = _drawHorizontal ? DetermineHorizontalLinePoints() : DetermineVerticalLinePoints();

			drawingContext.DrawLine(_pen, linesPoints.First(), linesPoints.Last());
		}
	}
}
