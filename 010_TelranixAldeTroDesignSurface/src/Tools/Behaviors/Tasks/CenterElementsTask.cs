/*
 * Moves the render-transform origin of the editing element set to a chosen centre point. The point
 * is converted to a fraction of the set's bounds and rounded. TransformHelper.UpdateForNewOrigin
 * then adjusts the translation for that origin, and the results are written back. Initialize
 * records the starting origin.
 */
using System;
using System.Windows;

using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors.Tasks
{
	public class CenterElementsTask : CenterTask
	{
		/// <summary>
		/// Render-transform origin as it was when the task started.
		/// </summary>
		private Point _initialRenderTransformOrigin;

		public CenterElementsTask(ToolBehaviorContext toolContext)
			: base( toolContext )
		{
		}

		protected override void Initialize( )
		{
			_initialRenderTransformOrigin = EditingElementSet.RenderTransformOrigin;
		}


		protected override void UpdateCenterPoint( Point centerPoint )
		{
			// Work on a clone so the live transform is changed only where a value actually
			// differs, further down.
			CompositeTransform transform = ( CompositeTransform )EditingElementSet.RenderTransform.Clone( );
			Point currentOriginInElementCoordinates = EditingElementSet.GetRenderTransformOriginInElementCoordinates( );
			Vector initialTranslate = transform.Translate( );
			Rect bounds = EditingElementSet.Bounds;
			Point currentOrigin = EditingElementSet.RenderTransformOrigin;
			// Relative origin = (centre - top-left) / size, and a zero width or height divides by
			// 1 instead. Example: bounds at (10,20) of size 200x100 with centre (60,70) give
			// (0.25, 0.5).
			Point renderTransformOrigin = new Point( ( centerPoint.X - bounds.Left ) / ( bounds.Width == 0 ? 1 : bounds.Width ), ( centerPoint.Y - bounds.Top ) / (bounds.Height == 0 ? 1 : bounds.Height ) );
			renderTransformOrigin = RoundingHelper.RoundPosition( renderTransformOrigin );
			// Map the rounded relative origin back to world coordinates, so the translation is
			// recomputed for the origin actually stored rather than the raw point.
			Point newOriginInWorldCoordinates = new Point( bounds.Left + renderTransformOrigin.X * bounds.Width, bounds.Top + renderTransformOrigin.Y * bounds.Height );
			TransformHelper.UpdateForNewOrigin( transform, currentOriginInElementCoordinates, newOriginInWorldCoordinates );
			transform.TranslateX = RoundingHelper.RoundLength( transform.TranslateX );
			transform.TranslateY = RoundingHelper.RoundLength( transform.TranslateY );
			// Each value is assigned only when it changed. OnTrackerChanged is raised either way.
			if ( !Point.Equals( currentOrigin, renderTransformOrigin ) )
			{
				EditingElementSet.RenderTransformOrigin = renderTransformOrigin;
			}
			if ( !Object.Equals( initialTranslate.X, transform.TranslateX ) )
			{
				EditingElementSet.RenderTransform.TranslateX = transform.TranslateX;
			}
			if ( !Object.Equals( initialTranslate.Y, transform.TranslateY ) )
			{
				EditingElementSet.RenderTransform.TranslateY = transform.TranslateY;
			}
			EditingElementSet.OnTrackerChanged( );
		}

		public override string UndoUnitString
		{
			get { return StringTable.UndoUnit_UpdateCenter; }
		}

	}
}
