/*
 * Joins several path elements into one compound path, and splits a compound path back into one
 * element per figure, recording every change as undo units on the caller's transaction. Both
 * directions finish in ReplacePathGeometry, which moves the new geometry so its bounds start half
 * a stroke width inside the element. When the geometry bounds change, it also resizes the element
 * and corrects its translation. MakeCompoundPath first brings the other paths into the main
 * element's local coordinates, and ReleaseCompoundPaths clones the original document node for each
 * figure.
 */
namespace Telranix.AldeTro.DesignSurface
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Markup;
  using System.Windows.Media;
	using Telranix.Core;
	using Telranix.DesignSurface;
	using Telranix.Documents;
	using Telranix.AldeTro.DesignSurface.ViewModels;
	using Telranix.AldeTro.DesignSurface.Models;

	public static class PathElementHelper
	{
    public static void MakeCompoundPath(Base2DElement mainElement, List<Base2DElement> otherElements, SceneEditTransaction transaction)
    {
      System.Windows.Media.PathGeometry pathGeometry = new System.Windows.Media.PathGeometry();
      pathGeometry.AddGeometry(((PathElement)mainElement).RenderedGeometry);
      Matrix matrix = mainElement.GetEffectiveRenderTransform();
      // The inverse maps surface coordinates back into the main element's local space;
      // Matrix.Invert throws InvalidOperationException when the transform has no inverse.
      matrix.Invert();

      foreach (PathElement pathElement in otherElements)
      {
        // WPF matrices apply from left to right, so this maps a point from the other element's
        // space to the surface and then into the main element's space.
        Matrix relativeTransform = pathElement.GetEffectiveRenderTransform() * matrix;

        System.Windows.Media.Geometry geometry = pathElement.RenderedGeometry;
        if (geometry != null)
        {
          // CloneCurrentValue gives a modifiable copy, so wrapping and merging it leave the other
          // element's rendered geometry unchanged.
          geometry = geometry.CloneCurrentValue();
        }

        // Identity transforms skip the wrapper, so paths that already share the main element's
        // space are merged as they are.
        if (!relativeTransform.IsIdentity)
        {
          geometry = new GeometryGroup() { Children = { geometry }, Transform = new MatrixTransform() { Matrix = relativeTransform } };
        }

        pathGeometry.AddGeometry(geometry);
      }

      ReplacePathGeometry(mainElement, pathGeometry, transaction);

      // The merged elements leave the selection before their removal units are recorded.
      mainElement.ViewModel.ElementSelectionSet.RemoveSelection(otherElements.OfType<SceneElement>().ToArray());

      // Remove elements.
      foreach (PathElement pathElement in otherElements)
      {
        transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(mainElement.ViewModel, mainElement.ParentNode.DocumentNode, pathElement.ParentNode.Children.IndexOf(pathElement), pathElement.DocumentNode, null));
      }
    }
    /// <summary>
    /// Opposite of MakeCompoundPath.
    /// </summary>
    public static List<PathElement> ReleaseCompoundPaths(IPathElement pathElement, SceneEditTransaction editTransaction)
    {
      List<PathElement> pathElements = new List<PathElement>();
      PathGeometry pathGeometry = pathElement.PathGeometry;

      // Add new elements
      SceneElement parentNode = ((Base2DElement)pathElement).ParentNode;
      PathElement mainElement = (PathElement)pathElement;

      // The original's index anchors the new elements: with the original at index 2 and three
      // figures, they are inserted at 3, 4 and 5 in figure order.
      int finalIndex = parentNode.Children.IndexOf((Base2DElement)pathElement);

      int pathNumber = 0;
      foreach (System.Windows.Media.PathFigure path in pathGeometry.Figures)
      {
        System.Windows.Media.PathFigure localPath = path.CloneCurrentValue();

        PathGeometry newGeom = new PathGeometry();

        // Only a non-identity transform and a differing FillRule are copied, so each single-figure
        // geometry keeps the transform and fill rule of the whole.
        if (pathGeometry.Transform != null && pathGeometry.Transform.Value != Matrix.Identity)
        {
          newGeom.Transform = pathGeometry.Transform.CloneCurrentValue();
        }
        if (newGeom.FillRule != pathGeometry.FillRule)
        {
          newGeom.FillRule = pathGeometry.FillRule;
        }
        newGeom.Figures.Add(localPath);

        int index = finalIndex + 1 + pathNumber;

        // Saving the original node to XAML and parsing it back gives a separate node with the same
        // property values, which then only needs its own geometry.
        PathDocumentNode clone = XamlReader.Parse(XamlWriter.Save(mainElement.DocumentNode)) as PathDocumentNode;

        PathElement newElement = parentNode.ViewModel.GetSceneElement(clone) as PathElement;
        editTransaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(mainElement.ViewModel, mainElement.ParentNode.DocumentNode, index, null, newElement.DocumentNode));

        ReplacePathGeometry(newElement, newGeom, editTransaction);

        pathElements.Add(newElement);

        pathNumber++;
      }

      // Remove
      string caption = ((Base2DElement)pathElement).Caption;

      // The original is removed only after all its figures have been inserted, and its caption,
      // read before the removal, is then given to every new element.
      editTransaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(mainElement.ViewModel, mainElement.ParentNode.DocumentNode, mainElement.ParentNode.Children.IndexOf(mainElement), mainElement.DocumentNode, null));

      foreach (Base2DElement newElement in pathElements)
      {
        newElement.Caption = caption;
      }

      return pathElements;
    }
    public static double GetHalfStrokeWidth(Base2DElement pathElement)
    {
      // The element must implement IPathElement, or the cast throws InvalidCastException.
      return ((IPathElement)pathElement).HalfStrokeThickness;
    }
    public static void ReplacePathGeometry(Base2DElement mainElement, PathGeometry pathGeometry, Telranix.DesignSurface.SceneEditTransaction transaction)
    {
      double halfStrokeWidth = GetHalfStrokeWidth(mainElement);

      Rect oldShapeBounds = ((IPathElement)mainElement).PathGeometry.Bounds;
      // Both bounds are read before the new geometry is moved, so the size check below compares
      // the raw geometry extents.
      Rect newShapeBounds = pathGeometry.Bounds;

      //Now we move the shape so that it's not crawling against the edges but there is enough space for the stroke to show if necessary.
      TranslateTransform translateTransform = new TranslateTransform()
      {
        X = halfStrokeWidth - newShapeBounds.X,
        Y = halfStrokeWidth - newShapeBounds.Y
      };

      // Example: a half stroke of 2 and new bounds starting at (10,5) shift the geometry by
      // (-8,-3), so it starts at (2,2).
      pathGeometry = Telranix.Core.GeometryHelper.TransformGeometry(pathGeometry, translateTransform);

      SceneViewModel viewModel = mainElement.ViewModel;

      // Make the new geometry

      transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(viewModel, mainElement.DocumentNode, "PathGeometry", ((IPathElement)mainElement).PathGeometry.CloneCurrentValue(), pathGeometry.CloneCurrentValue()));

      // Only a change in geometry bounds resizes the element; otherwise only the geometry is
      // replaced. Inflating by the half stroke on each side adds one full stroke width, so 100 by
      // 50 with a half stroke of 2 becomes 104 by 54.
      if (newShapeBounds != oldShapeBounds)
      {
        // and adjust the size of the box and the translation
        newShapeBounds.Inflate(halfStrokeWidth, halfStrokeWidth);
        
        Matrix totalTransform = mainElement.GetEffectiveRenderTransform();
        // The point that RenderTransformOrigin selects in the inflated bounds is mapped through
        // the element's current transform before any size unit is recorded.
        Point centerBeforeTransform = totalTransform.Transform(MathExtentions.Center(newShapeBounds, mainElement.RenderTransformOrigin));
       

        transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(viewModel, mainElement.DocumentNode, "Width", mainElement.Width, newShapeBounds.Width));
        transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(viewModel, mainElement.DocumentNode, "Height", mainElement.Height, newShapeBounds.Height));
        // Push the translation to where it was. Find out the position of the origin against the center now and calculate the difference.
        Point originBeforeTransform = mainElement.GetEffectiveRenderTransform().Transform(mainElement.GetRenderTransformOriginInElementCoordinates());
        
        // In each axis, the translation moves by the gap between that mapped point and the mapped
        // render-transform origin.
        transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(viewModel, mainElement.DocumentNode, "TranslateX", mainElement.TranslateX, mainElement.TranslateX + (centerBeforeTransform.X - originBeforeTransform.X)));
        transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(viewModel, mainElement.DocumentNode, "TranslateY", mainElement.TranslateY, mainElement.TranslateY + (centerBeforeTransform.Y - originBeforeTransform.Y)));
      }
    }
	}
}
