/*
 * Keeps one common frame for a set of selected scene elements and places selection handles around
 * it. Reading RenderTransform, Bounds or GetBoundsInAdornerLayer after Invalidate runs Update.
 * Update builds a shared transform from the rotation, skew and scale signs the elements agree on,
 * then unions each element's bounds mapped into that transform's frame. The effective transform
 * applies the shared one about the render transform origin and carries those bounds into the
 * parent. GetHandlePosition offsets handles from the mapped corners and edges in zoom-corrected
 * units, and SelectionHandleHitTest tries the handles in turn against a pointer position.
 */
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Telranix.AldeTro.DesignSurface
{
  /// <summary>
  /// Every tracked element must be a Base2DElement, because the foreach loops in Update and
  /// CalculateSharedTransform cast each one and throw otherwise.
  /// </summary>
  public class TrackerHelper : INotifyPropertyChanged
  {
    #region Constructors
    /// <summary>
    /// Starts with no primary element (index -1), a centred relative origin and an empty
    /// collection. _needsUpdate is already true, so the first read of Bounds or RenderTransform
    /// runs Update.
    /// </summary>
    public TrackerHelper()
    {
      _renderTransformOrigin = new Point(0.5, 0.5);
      _elements = new SceneElementCollection();
      _primaryElementIndex = -1;
    }
    #endregion

    #region Fields
    /// <summary>
    /// These sizes are screen pixels; GetHandlePosition passes them through FromPixels so handles
    /// keep their on-screen size at any zoom.
    /// </summary>
    public static readonly double HandleSize = 9.0;
    public static readonly double MoveHandleSize = 17.0;
    public static readonly double RotationHandleSize = 17.0;

    private SceneElementCollection _elements;
    /// <summary>
    /// Stays -1 until PrimaryElement is set to a member of _elements.
    /// </summary>
    private int _primaryElementIndex;
    /// <summary>
    /// Update computes the shared transform and bounds together. Afterwards _sharedBounds lies in
    /// the shared transform's own frame with its top-left at (0,0) whenever it is not empty.
    /// </summary>
    private CompositeTransform _sharedTransform;
    private Rect _sharedBounds;
    private bool _needsUpdate = true;
    /// <summary>
    /// Relative origin, as fractions of the bounds' width and height, used only when other than one
    /// element is tracked; Update resets it to (0.5, 0.5) for such sets.
    /// </summary>
    private Point _renderTransformOrigin;
    private bool _isScaling;
    private bool _isInSelectionMode;
    #endregion

    #region Properties
    /// <summary>
    /// Raises PropertyChanged only when the value actually changes; nothing else in this class
    /// reads it.
    /// </summary>
    public bool IsScaling
    {
      get { return _isScaling; }
      set
      {
        if(_isScaling != value)
        {
          _isScaling = value;
          OnPropertyChanged("IsScaling");
        }
      }
    }

    /// <summary>
    /// With exactly one element, the origin is read from and written to that element, so the two
    /// can't disagree; otherwise the tracker's own field is used.
    /// </summary>
    public Point RenderTransformOrigin
    {
      get
      {
        if(Elements.Count == 1)
          return ((Base2DElement)PrimaryElement).RenderTransformOrigin;
        
        return _renderTransformOrigin;
      }
      set
      {
        if(Elements.Count == 1)
          ((Base2DElement)PrimaryElement).RenderTransformOrigin = value;
        else
          _renderTransformOrigin = value;
      }
    }
    /// <summary>
    /// Indexes by _primaryElementIndex. The setter ignores an element not in the collection and
    /// keeps the previous primary.
    /// </summary>
    public SceneElement PrimaryElement
    {
      get { return _elements[_primaryElementIndex]; }
      set
      {
        int index = _elements.IndexOf(value);
        if(index >= 0)
          _primaryElementIndex = index;
      }
    }

    /// <summary>
    /// Swapping the collection leaves the primary index and the update flag as they were; the cache
    /// refreshes only after Invalidate.
    /// </summary>
    public SceneElementCollection Elements
    {
      get { return _elements; }
      set { _elements = value; }
    }

    /// <summary>
    /// Only marks the cached transform and bounds stale and notifies listeners; the work runs on
    /// the next read through UpdateIfNecessary.
    /// </summary>
    public void Invalidate()
    {
      _needsUpdate = true;
      OnTrackerChanged();
    }

    public bool NeedsUpdate
    {
      get { return _needsUpdate; }
    }

    public void UpdateIfNecessary()
    {
      if(NeedsUpdate)
        Update();
    }

    #region RenderTransform
    /// <summary>
    /// Reading recomputes the shared transform first if it is stale, so a value set here is
    /// replaced on the next Update.
    /// </summary>
    public CompositeTransform RenderTransform
    {
      get
      {
        UpdateIfNecessary();
        return _sharedTransform;
      }
      set
      {
        _sharedTransform = value;
      }
    }
    #endregion

    #region Bounds
    public Rect Bounds
    {
      get
      {
        UpdateIfNecessary();
        // An empty union, such as when every element is disposed, is Rect.Empty with
        // negative-infinite width and height, so it is reported as a zero rectangle at (0,0).
        if(_sharedBounds.Width < 0.0 || _sharedBounds.Height < 0.0)
          return new Rect(0.0, 0.0, 0.0, 0.0);
        return _sharedBounds;
      }
      set
      {
        _sharedBounds = value;
      }
    }

    /// <summary>
    /// Maps Bounds through the effective transform and returns the axis-aligned box around the
    /// result, so a rotated selection gives a box larger than Bounds.
    /// </summary>
    public Rect GetBoundsInAdornerLayer()
    {
      UpdateIfNecessary();
      return new MatrixTransform(GetEffectiveRenderTransform()).TransformBounds(Bounds);
    }

    #endregion

    #region Render transform origin
    /// <summary>
    /// Turns the relative RenderTransformOrigin into a point in the tracker's bounds frame; this is
    /// the pivot GetEffectiveRenderTransform rotates and scales about.
    /// </summary>
    public Point GetRenderTransformOriginInElementCoordinates()
    {
      return Bounds.Center(RenderTransformOrigin);
    }
    #endregion

    #region Matrix methods
    public Matrix GetRenderTransform()
    {
      return RenderTransform.TransformGroup.Value;
    }

    /// <summary>
    /// A WPF prepended translation is applied first: the pivot moves to (0,0), the shared transform
    /// is applied, then the pivot moves back, so the pivot maps to itself plus the shared
    /// translation. With a pure 90 degree rotation and pivot (50,25), the point (50,25) stays put.
    /// </summary>
    public Matrix GetEffectiveRenderTransform()
    {
      Point renderTransformOrigin = GetRenderTransformOriginInElementCoordinates();
      Matrix transform = GetRenderTransform();
      transform.TranslatePrepend(-renderTransformOrigin.X, -renderTransformOrigin.Y);
      transform.Translate(renderTransformOrigin.X, renderTransformOrigin.Y);
      return transform;
    }
    #endregion

    /// <summary>
    /// Reached only through UpdateIfNecessary. Disposed elements are left out of the union, and
    /// Rect.Union on an empty rect simply takes the first element's bounds.
    /// </summary>
    private void Update()
    {
      _sharedTransform = CalculateSharedTransform();
      _sharedBounds = Rect.Empty;
      Matrix iSharedTransform = _sharedTransform.TransformGroup.Value.SafeInverse();
      foreach(Base2DElement element in Elements)
      {
        if(!element.IsDisposed)
        {
          Matrix elementEffectiveTransform = element.GetEffectiveRenderTransform();
          Rect elementBounds = element.GetBounds();
          // Row-vector order: the element's own effective transform is applied first, then the
          // inverse shared transform, leaving its local bounds in the shared frame.
          Matrix total = elementEffectiveTransform * iSharedTransform;
          elementBounds = new MatrixTransform(total).TransformBounds(elementBounds); 
          _sharedBounds.Union(elementBounds);
        }
      }

      // Move the shared transform so the bounds start at the origin, keeping the render transform origin in place
      if(!_sharedBounds.IsEmpty)
      {
        // A single element keeps its own origin; a set of several is pivoted at the centre.
        _renderTransformOrigin = (Elements.Count == 1 ? ((Base2DElement)PrimaryElement).RenderTransformOrigin : new Point(0.5, 0.5));

        // The pivot's image becomes the translation, less the pivot's offset inside the bounds.
        // With no rotation, skew or flip, bounds (10,20,100,50) at the centre give pivot (60,45)
        // and offset (-50,-25). The translation becomes (10,20) and the bounds (0,0,100,50), which
        // the effective transform maps back to (10,20,100,50).
        Point origin = _sharedTransform.TransformGroup.Transform(_sharedBounds.Center(_renderTransformOrigin));
        Vector offset = new Vector(_sharedBounds.Width * _renderTransformOrigin.X, _sharedBounds.Height * _renderTransformOrigin.Y);

        offset = -offset;
      
        _sharedTransform.TranslateX += origin.X;
        _sharedTransform.TranslateY += origin.Y;

        _sharedTransform.TranslateX += offset.X;
        _sharedTransform.TranslateY += offset.Y;

        _sharedBounds.X = 0.0;
        _sharedBounds.Y = 0.0;
      }

      _needsUpdate = false;
    }

    /// <summary>
    /// Goes from element coordinates to the root through the element's own chain, then through the
    /// inverse effective transform into the tracker's bounds frame, where Bounds starts at (0,0).
    /// </summary>
    public Matrix GetTransformFromElementToElementSet(Base2DElement element)
    {
      Matrix elementToParentTransform = element.GetTransformToRoot();
      Matrix parentToElementSetTransform = GetEffectiveRenderTransform().SafeInverse();
      Matrix result = elementToParentTransform * parentToElementSetTransform;
      return result;
    }

    #region Combined render transform
    /// <summary>
    /// Only elements with a DocumentNode take part. The first sets the base: its rotation and skew
    /// are kept and its scales shrink to their signs (1, -1, or 0 for a zero scale), so only a flip
    /// survives. A later element resets a flip axis to 1 when its sign differs. It clears rotation
    /// and both skews together when any of them differs.
    /// </summary>
    private CompositeTransform CalculateSharedTransform()
    {
      bool haveFirst = false;
      CompositeTransform sharedTransform = new CompositeTransform();
      double angle = 0.0;
      
      foreach(Base2DElement element in Elements)
      {
        if(element.DocumentNode != null)
        {
          CompositeTransform t = new CompositeTransform(element.RenderTransform as TransformGroup);
          if(!haveFirst)
          {
            sharedTransform = t;
            sharedTransform.ScaleX = Math.Sign(sharedTransform.ScaleX);
            sharedTransform.ScaleY = Math.Sign(sharedTransform.ScaleY);
            // Angles are normalised to [0, 360) so -90 and 270 compare equal.
            angle = sharedTransform.Rotation % 360.0;
            if(angle < 0.0)
              angle += 360.0;
            haveFirst = true;
          }
          else
          {
            if(Math.Sign(t.ScaleX) != Math.Sign(sharedTransform.ScaleX))
              sharedTransform.ScaleX = 1.0;

            if(Math.Sign(t.ScaleY) != Math.Sign(sharedTransform.ScaleY))
              sharedTransform.ScaleY = 1.0;

            double angle2 = t.Rotation % 360.0;
            if(angle2 < 0.0)
              angle2 += 360.0;
            // angle remains the first element's angle even after rotation is cleared, while the
            // skews are compared with the current shared values, which are zero once cleared.
            if(!angle2.IsClose(angle) || !t.SkewX.IsClose(sharedTransform.SkewX) || !t.SkewY.IsClose(sharedTransform.SkewY))
            {
              sharedTransform.Rotation = 0.0;
              sharedTransform.SkewX = 0.0;
              sharedTransform.SkewY = 0.0;
            }
          }
        }
      }      
      // Translation is left to Update, which places it from the unioned bounds. If no element has
      // a DocumentNode, a fresh CompositeTransform comes back.
      sharedTransform.TranslateX = 0.0;
      sharedTransform.TranslateY = 0.0;
      return sharedTransform;
    }
    #endregion
 
    /// <summary>
    /// Raises a change under the name "Tracker", which is not a property of this class; Invalidate
    /// calls it after marking the cache stale.
    /// </summary>
    public void OnTrackerChanged()
    {
      OnPropertyChanged("Tracker");
    }

    public bool IsInSelectionMode
    {
      get
      {
        return _isInSelectionMode;
      }
      set
      {
        if(_isInSelectionMode != value)
        {
          _isInSelectionMode = value;
          OnPropertyChanged("IsInSelectionMode");
        }
      }
    }
    #endregion

    #region Measurement handling
    private void OnPropertyChanged(string propertyName)
    {
      if(PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// The primary element's view model stands for the whole selection; null when nothing is
    /// tracked.
    /// </summary>
    private SceneViewModel ActiveViewModel
    {
      get
      {
        if(Elements.Count > 0)
          return PrimaryElement.ViewModel;
        return null;
      }
    }

    /// <summary>
    /// Converts a screen distance to document units by dividing by the view zoom, so 9 pixels at
    /// zoom 2 give 4.5. With no view model it returns 1.0 whatever distance is passed.
    /// </summary>
    public double FromPixels(double distance)
    {
      SceneViewModel viewModel = ActiveViewModel;
      if(viewModel != null)
        return distance / viewModel.DefaultView.Zoom;
      
      return 1.0;
    }
    #endregion

    #region Hit testing
    /// <summary>
    /// Handles are tried in order: resize, then skew, then Move, then rotation, then the selection
    /// body. The first hit wins. The loops try every enum value between the named bounds. Move and
    /// rotation are tested without IsHandleEnabled.
    /// </summary>
    public SelectionHandleHitResult SelectionHandleHitTest(Point position)
    {
      // Read before the empty check but used only by the final body test.
      SceneViewModel viewModel = ActiveViewModel;
    
      #region Special cases
      if(Elements.Count == 0)
        return SelectionHandleHitResult.None;
      #endregion

      #region Perform hit testing
      double distance;
      SelectionHandleHitResult hitResult = SelectionHandleHitResult.None;

      for(SelectionHandleHitResult testHitResult = SelectionHandleHitResult.TopLeft; testHitResult <= SelectionHandleHitResult.BottomRight; testHitResult++)
      {
        if(IsHandleEnabled(testHitResult))
        {
          Point handlePosition = GetHandlePosition(testHitResult, out distance);

          // A handle is hit only when the pointer is strictly inside its radius.
          if(handlePosition.Distance(position) < distance)
          {
            hitResult = testHitResult;
            break;
          }
        }
      }

      if(hitResult == SelectionHandleHitResult.None)
      {
        for(SelectionHandleHitResult testHitResult = SelectionHandleHitResult.SkewTop; testHitResult <= SelectionHandleHitResult.SkewBottom; testHitResult++)
        {
          if(IsHandleEnabled(testHitResult))
          {
            Point handlePosition = GetHandlePosition(testHitResult, out distance);
            if(handlePosition.Distance(position) < distance)
            {
              hitResult = testHitResult;
              break;
            }
          }
        }
      }

      if(hitResult == SelectionHandleHitResult.None)
      {
        Point handlePosition = GetHandlePosition(SelectionHandleHitResult.Move, out distance);
        if(handlePosition.Distance(position) < distance)
          hitResult = SelectionHandleHitResult.Move;
      }

      // The rotation handle, which the tracker adorner draws for every selection but a single line.
      if(hitResult == SelectionHandleHitResult.None && !(Elements.Count == 1 && PrimaryElement is LineElement))
      {
        Point handlePosition = GetHandlePosition(SelectionHandleHitResult.RotationRight, out distance);
        if(handlePosition.Distance(position) < distance)
          hitResult = SelectionHandleHitResult.RotationRight;
      }

      // Tested last: the body counts as hit when any tracked element is among those the view finds
      // at the point.
      if(hitResult == SelectionHandleHitResult.None && IsHandleEnabled(SelectionHandleHitResult.Selection))
      {
        IList<SceneElement> elementsUnderCursor = viewModel.DefaultView.GetElementsAtPoint(position);
        foreach(SceneElement element in Elements)
        {
          if(elementsUnderCursor.Contains(element))
          {
            hitResult = SelectionHandleHitResult.Selection;
            break;
          }
        }
      }

      return hitResult;
      #endregion
    }

    /// <summary>
    /// Enabling follows the view model's selection set, not Elements. Center is never enabled, and
    /// a single selected line allows only its two endpoints and Move. The line endpoints are off
    /// for anything else, and sets of more than one lose the four skew handles. ActiveViewModel is
    /// dereferenced directly, so a tracked element is needed; SelectionHandleHitTest returns before
    /// reaching here when the set is empty.
    /// </summary>
    public bool IsHandleEnabled(SelectionHandleHitResult hitResult)
    {
      #region Special cases
      if(hitResult == SelectionHandleHitResult.Center)
        return false;

      if(ActiveViewModel.ElementSelectionSet.Count == 1 && ActiveViewModel.ElementSelectionSet.PrimarySelection is LineElement)
      {
        switch(hitResult)
        {
          case SelectionHandleHitResult.TopLeftLine:
          case SelectionHandleHitResult.BottomRightLine:
          case SelectionHandleHitResult.Move:
            return true;

          default:
            return false;
        }
      }
      else if(hitResult == SelectionHandleHitResult.TopLeftLine || hitResult == SelectionHandleHitResult.BottomRightLine)
        return false;

      if(ActiveViewModel.ElementSelectionSet.Count > 1)
      {
        switch(hitResult)
        {
          case SelectionHandleHitResult.SkewLeft:
          case SelectionHandleHitResult.SkewRight:
          case SelectionHandleHitResult.SkewTop:
          case SelectionHandleHitResult.SkewBottom:
            return false;
        }
      }
      #endregion

      return true;
    }
    #endregion
    #region Handle position methods
    public Point GetHandlePosition(SelectionHandleHitResult hitResult)
    {
      double distance;
      return GetHandlePosition(hitResult, out distance);
    }

    /// <summary>
    /// Returns a perpendicular of a, negated when its dot product with b is negative. The new axis
    /// is then square to a yet on b's side, which keeps handles outside the box under skew or flip.
    /// </summary>
    private Vector Perpendicular(Vector a, Vector b)
    {
      Vector result = a.Perpendicular();
      if(Vector.Multiply(result, b) < 0)
        result = -result;
      return result;
    }

    /// <summary>
    /// Directions come from the normalised basis of the effective transform and distances from
    /// FromPixels. Corner handles step out by halfSize along both axes, edge handles by halfSize
    /// along the edge normal. At zoom 1 halfSize is 4.5, and the resize radius is 4.5 × √2 ≈ 6.36,
    /// the circle around a 9-pixel square. Values with no case here, such as None or Selection,
    /// throw.
    /// </summary>
    public Point GetHandlePosition(SelectionHandleHitResult hitResult, out double radius)
    {
      Matrix m = GetEffectiveRenderTransform();
      Vector x = m.BasisX().Normalized();
      Vector y = m.BasisY().Normalized();
      double halfSize = FromPixels(HandleSize) / 2.0;
      double sqrt2 = Math.Sqrt(2.0);
      Rect bounds = Bounds;
      switch(hitResult)
      {
        case SelectionHandleHitResult.TopLeft:
          y = Perpendicular(x, y);
          radius = sqrt2 * halfSize; 
          // (-x - y) is a diagonal of length √2, so at zoom 1 the handle centre sits about 6.36
          // units out from the corner.
          return m.Transform(bounds.TopLeft) + (-x - y) * halfSize;
        case SelectionHandleHitResult.TopLeftLine:
          // Line endpoint handles sit exactly on the bounds' corners.
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.TopLeft);
        case SelectionHandleHitResult.TopRight:
          y = Perpendicular(x, y);
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.TopRight) + (x - y) * halfSize;
        case SelectionHandleHitResult.BottomLeft:
          y = Perpendicular(x, y);
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.BottomLeft) + (-x + y) * halfSize;
        case SelectionHandleHitResult.BottomRightLine:
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.BottomRight);
        case SelectionHandleHitResult.BottomRight:
          y = Perpendicular(x, y);
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.BottomRight) + (x + y) * halfSize;
        case SelectionHandleHitResult.Top:
          y = Perpendicular(x, y);
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.TopCenter()) + (-y) * halfSize;
        case SelectionHandleHitResult.Right:
          // For the left and right edges the normal is built square to y instead, pointing the
          // same way as x.
          x = Perpendicular(y, x);
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.MiddleRight()) + (x) * halfSize;
        case SelectionHandleHitResult.Left:
          x = Perpendicular(y, x);
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.MiddleLeft()) + (-x) * halfSize;
        case SelectionHandleHitResult.Bottom:
          y = Perpendicular(x, y);
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.BottomCenter()) + (y) * halfSize;
         
        case SelectionHandleHitResult.SkewTop:
          y = Perpendicular(x, y);
          radius = sqrt2 * halfSize;
          // Skew handles sit three half-sizes out, 13.5 units at zoom 1, beyond the resize handle
          // on the same edge.
          return m.Transform(bounds.TopCenter()) + (-y) * halfSize * 3.0;
        case SelectionHandleHitResult.SkewRight:
          x = Perpendicular(y, x);
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.MiddleRight()) + (x) * halfSize * 3.0;
        case SelectionHandleHitResult.SkewLeft:
          x = Perpendicular(y, x);
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.MiddleLeft()) + (-x) * halfSize * 3.0;
        case SelectionHandleHitResult.SkewBottom:
          y = Perpendicular(x, y);
          radius = sqrt2 * halfSize;
          return m.Transform(bounds.BottomCenter()) + (y) * halfSize * 3.0;

        case SelectionHandleHitResult.Center:
          radius = sqrt2 * halfSize;
          // Uses the pivot point itself; IsHandleEnabled keeps it out of hit testing.
          return m.Transform(bounds.Center(RenderTransformOrigin));

        case SelectionHandleHitResult.RotationRight:
          x = Perpendicular(y, x);
          radius = sqrt2 * FromPixels(0.5 * RotationHandleSize);
          // At zoom 1 the centre lies 4 × 4.5 + 8.5 = 26.5 units outward from the middle-right
          // point, with radius 8.5 × √2 ≈ 12.02.
          return m.Transform(bounds.MiddleRight()) + x * (halfSize * 4.0 + FromPixels(0.5 * RotationHandleSize));

        case SelectionHandleHitResult.Move:
          y = Perpendicular(x, y);
          radius = sqrt2 * FromPixels(0.5 * MoveHandleSize);
          // At zoom 1, Move sits 2 × 4.5 + 8.5 = 17.5 units out from the top-left corner along
          // each axis, diagonally above and to the left.
          return m.Transform(bounds.TopLeft) + (-x - y) * (halfSize * 2.0 + FromPixels(0.5 * MoveHandleSize));

        // Copy, Delete and Edit use Move's step size in a row above the top-left corner, at 0, 1
        // and 2 steps along x; SelectionHandleHitTest tests none of them.
        case SelectionHandleHitResult.Copy:
          y = Perpendicular(x, y);
          radius = sqrt2 * FromPixels(0.5 * MoveHandleSize);
          return m.Transform(bounds.TopLeft) + (-y) * (halfSize * 2.0 + FromPixels(0.5 * MoveHandleSize));

        case SelectionHandleHitResult.Delete:
          y = Perpendicular(x, y);
          radius = sqrt2 * FromPixels(0.5 * MoveHandleSize);
          return m.Transform(bounds.TopLeft) + (x - y) * (halfSize * 2.0 + FromPixels(0.5 * MoveHandleSize));


        case SelectionHandleHitResult.Edit:
          y = Perpendicular(x, y);
          radius = sqrt2 * FromPixels(0.5 * MoveHandleSize);
          return m.Transform(bounds.TopLeft) + (2.0 * x - y) * (halfSize * 2.0 + FromPixels(0.5 * MoveHandleSize));

        default:
          throw new ArgumentOutOfRangeException("hitResult");
      }
    }
    #endregion
    #region INotifyPropertyChanged support
    /// <summary>
    /// Raised through OnPropertyChanged for IsScaling, IsInSelectionMode and "Tracker".
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion
  }
}
