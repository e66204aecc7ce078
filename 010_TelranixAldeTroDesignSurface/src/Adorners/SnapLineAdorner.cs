/*
 * Draws snap guides over an adorned element. UpdateSnapLines stores a bounding rectangle and a
 * list of SnapLine values, then invalidates the adorner. OnRender turns the stored values into two
 * geometries. Each line is stretched so it covers the rectangle along the axis its orientation
 * picks, then stroked in solid green. A line with a nonzero OffsetRelativeToTarget also gets a
 * translucent green band as thick as that offset.
 */
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;
using Telranix.AldeTro.DesignSurface.Views;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Telranix.AldeTro.DesignSurface.Adorners
{
	public class SnapLineAdorner : Adorner
	{
        /// <summary>
        /// Held by reference, not copied, so later edits the caller makes to the list show up on
        /// the next render.
        /// </summary>
        private List<SnapLine> _snapLines;
		private Rect _rect;

		public SnapLineAdorner(PrintView sceneView, UIElement adornedElement)
			: base(adornedElement)
		{
		}

		protected override void OnRender(DrawingContext dc)
		{
			if( _snapLines != null && _snapLines.Count > 0 )
			{
				StreamGeometry outline = new StreamGeometry();
				StreamGeometry range = new StreamGeometry();
				StreamGeometryContext outlineContext = outline.Open();
				StreamGeometryContext rangeContext = range.Open();

				foreach( SnapLine snapLine in _snapLines )
				{
					/* outline the source area being snapped */

                    Point lineStart = snapLine.LineStart;
                    Point lineEnd = snapLine.LineEnd;

					// Vertical lines widen their X span and other lines their Y span, so the
					// segment reaches at least from _rect's near edge to its far edge; e.g. a span
					// of 50..80 with _rect at 40..120 becomes 40..120.
					if( snapLine.Orientation == SnapLine.LineOrientation.Vertical )
					{
						lineStart.X = System.Math.Min( lineStart.X, _rect.Left );
						lineEnd.X = System.Math.Max( lineEnd.X, _rect.Right );
					}
					else
					{
						lineStart.Y = System.Math.Min( lineStart.Y, _rect.Top );
						lineEnd.Y = System.Math.Max( lineEnd.Y, _rect.Bottom );
					}

					outlineContext.BeginFigure( lineStart, false, false );
					outlineContext.LineTo( lineEnd, true, false );

					if( snapLine.OffsetRelativeToTarget != 0 )
					{
						if( snapLine.Orientation == SnapLine.LineOrientation.Vertical )
						{
							Rect r;

							// The band runs from the line toward the sign of the offset: with
							// lineStart.Y at 100, an offset of -8 gives Y 92 and height 8, while
							// an offset of 8 gives Y 100 and height 8.
							r = new Rect( System.Math.Min( lineStart.X, lineEnd.X ),
												lineStart.Y + System.Math.Min( 0, snapLine.OffsetRelativeToTarget ),
												System.Math.Abs( lineEnd.X - lineStart.X ),
											System.Math.Abs( snapLine.OffsetRelativeToTarget ) );
							rangeContext.AddRectangle( r, true );
						}
						else
						{
							Rect r;

							r = new Rect( lineStart.X + System.Math.Min( 0, snapLine.OffsetRelativeToTarget ),
												System.Math.Min( lineStart.Y, lineEnd.Y ),
											System.Math.Abs( snapLine.OffsetRelativeToTarget ),
												System.Math.Abs( lineEnd.Y - lineStart.Y ) );
							rangeContext.AddRectangle( r, true );
						}
					}
				}
				// Both contexts must be closed before drawing, because a StreamGeometry's figures
				// are committed on Close.
				outlineContext.Close();
				rangeContext.Close();

				dc.DrawGeometry( null, new Pen( Brushes.Green, 1 ), outline );
				// An alpha of 63 out of 255 draws the band at roughly a quarter opacity, so the
				// outline stays visible through it.
				dc.DrawGeometry( new SolidColorBrush( Color.FromArgb( 63, Colors.Green.R, Colors.Green.G, Colors.Green.B ) ), null, range );
			}
		}

        /// <summary>
        /// Replaces the stored state and requests a redraw; passing null or an empty list makes the
        /// next render draw nothing, which clears the guides.
        /// </summary>
        public void UpdateSnapLines(Rect rect, List<SnapLine> snapLines)
		{
			_rect = rect;
			_snapLines = snapLines;
			this.InvalidateVisual();
		}
	}
}
