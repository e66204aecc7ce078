using System.Windows;
using System.Windows.Media;

using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface
{
	/// <summary>
	/// Edits the path of a scene element and, after an edit, moves and resizes that element so the
	/// shape keeps its place on the page.
	/// </summary>
	public class ScenePathEditorTarget : PathEditorTarget
	{
		private Base2DElement _pathElement;
		private Rect _originalRect;
		private bool _first = true;

		public ScenePathEditorTarget(Base2DElement pathElement)
			: base(pathElement.ViewModel as PrintViewModel)
		{
			_pathElement = pathElement;
			// Model already has an associated Element, use it!
			UpdateCachedPath();
		}

		internal ScenePathEditorTarget(SceneViewModel vm)
			: base(vm as PrintViewModel)
		{
			PathGeometry = new PathGeometry();
		}

		public override Base2DElement EditingElement { get { return _pathElement; } }

		public override void RemovePath()
		{
			EndEditing(false);
			if (_pathElement != null)
			{
				this.ViewModel.ElementSelectionSet.RemoveSelection(_pathElement);
				this.ViewModel.RemoveElement(_pathElement);
			}
		}

		public override void UpdateCachedPath()
		{
			if (_pathElement != null && _pathElement.PathGeometry != null)
			{
				// This model-view specific code must be isolated
				// in the derived class
				if (_first && _pathElement is PathElement)
				{
					// The element's rendered geometry is used only on the first load of a
					// PathElement. Later refreshes copy the stored path geometry.
					_first = false;
					PathGeometry = new PathGeometry();
					// When spawning, we already have a renderedGeometry
					// so use it as a startup for a smaller bounds and a 
					// more accurate pathgeometry
					PathGeometry.AddGeometry(((PathElement)_pathElement).RenderedGeometry);
					((PathElement)_pathElement).PathGeometry = PathGeometryHelper.CloneGeometry(this.PathGeometry) as PathGeometry;
				}
				else
				{
					_first = false;
					PathGeometry = (PathGeometry)PathGeometryHelper.CloneGeometry(_pathElement.PathGeometry);
				}

				// Necessary for editing of path
				PathGeometryHelper.SplitPolySegmentsToSingleSegments(PathGeometry);
			}
			else
				PathGeometry = new PathGeometry();
		}

		protected override void BeginEditingInternal()
		{
			base.BeginEditingInternal();
			// The bounds at the start are kept so EndEditingInternal can tell whether the element
			// needs resizing and re-anchoring.
			_originalRect = PathGeometry.Bounds;
		}

		protected override void EndEditingInternal(bool pathJustCreated)
		{
			base.EndEditingInternal(pathJustCreated);

			if (_pathElement != null)
			{
				PathGeometry geo;
				Rect newRect;
				
				geo = (PathGeometry)PathGeometryHelper.CloneGeometry(PathGeometry);
				newRect = geo.Bounds;

				if (pathJustCreated)
				{
					// IMPORTANT : In case of 1st creation of path it's necessary to be 
					// carefull that final path bounds x or y can be negative
					// in this case the PathGeometry is translated
					// outside of the scene!

					Point fPoint = PathGeometryHelper.GetFirstPoint(PathGeometry);
					// A newly created path is anchored at its first point instead of at its bounds
					// corner.
					newRect.X = fPoint.X;
					newRect.Y = fPoint.Y;
				}

				double s = _pathElement.HalfStrokeThickness;
				// Moves the geometry so its top-left sits at half the stroke thickness, leaving
				// room for the stroke inside the element. With s = 2 and bounds X = 10, the offset
				// is -8, so the left edge lands at 2.
				PathGeometry = (PathGeometry)GeometryHelper.TransformGeometry(
					PathGeometry,
					new TranslateTransform()
					{
						X = s - newRect.X,
						Y = s - newRect.Y
					}
				);
				geo = (PathGeometry)PathGeometryHelper.CloneGeometry(PathGeometry);
				// The stored copy goes back to poly segments. The editor's own geometry keeps
				// single segments for editing.
				PathGeometryHelper.CollapseSingleSegmentsToPolySegments(geo);
				_pathElement.PathGeometry = geo;
				
				if (newRect != _originalRect)
				{
					Point oldTranslation;
					Point newTranslation;

					// Width and height take the stroke on both sides. A 100-wide path with s = 2
					// becomes 104.
					newRect.Inflate(s, s);
				
					Matrix mat = EditingElement.GetEffectiveRenderTransform();
					// The origin's page position is captured before resizing, because changing
					// Width and Height moves the transform origin.
					oldTranslation = mat.Transform(newRect.Center(_pathElement.RenderTransformOrigin));
					_pathElement.Width = newRect.Width;
					_pathElement.Height = newRect.Height;
					newTranslation = EditingElement.GetEffectiveRenderTransform().Transform(EditingElement.GetRenderTransformOriginInElementCoordinates());
					System.Windows.Vector positionVector = oldTranslation - newTranslation;
					// Shifting by the origin's drift keeps the shape where it was on the page.
					_pathElement.TranslateX += positionVector.X;
					_pathElement.TranslateY += positionVector.Y;
					this.ViewModel.TrackerHelper.Invalidate();
				}
				else
				{
					this.ViewModel.TrackerHelper.OnTrackerChanged();
				}
			}
		}

		public override PathType PathType { get { return PathType.ScenePath; } }
	}
}
