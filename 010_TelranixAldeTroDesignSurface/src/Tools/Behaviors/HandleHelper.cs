/*
 * Keeps a set of named grab handles (points, lines and areas) whose positions are given as
 * fractions of an element's rectangle, and reports which handle, if any, lies under a pointer
 * position. Handles are registered through the Add overloads and held in one dictionary keyed by
 * identifier. Hit testing has two paths. One scales the relative coordinates into an axis-aligned
 * element rectangle and returns the Handle. The other places them in bounds, maps them through a
 * Matrix, pushes point and line handles outward along the matrix axes, and returns the key. Radii
 * are given in pixels and divided by the zoom.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using Telranix.Core;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors {
  /// <summary>
  /// Common shape of a hit-testable handle; Identifier is filled only by the int-keyed Add
  /// overloads of HandleHelper.
  /// </summary>
  public abstract class Handle {
    public int Identifier { get; set; }

    /// <summary>
    /// Axis-aligned variant; subclasses that do not override it never report a hit on this path.
    /// </summary>
    public virtual bool HitTest(Point hitPoint, Rect elementRect, double viewZoom) {
      // not implement, meaning always fail
      return false;
    }
    /// <summary>
    /// Transformed variant: bounds is the element's local rectangle and matrix maps it into the
    /// space of hitPoint.
    /// </summary>
    public abstract bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom);
  }

  public class HandleHelper {
    /// <summary>
    /// Keys are either boxed ints or arbitrary objects; Dictionary.Add throws on a key already
    /// present, so each identifier can be registered once.
    /// </summary>
    private Dictionary<object, Handle> _handles = new Dictionary<object, Handle>();

    public class AreaHandle : Handle {
      public Rect RelativeRect { get; set; }

      /// <summary>
      /// Scales the fractional rectangle into elementRect, e.g. elementRect (100,50,200,100) with
      /// RelativeRect (0.5,0,0.5,1) gives (200,50,100,100), the right half.
      /// </summary>
      public override bool HitTest(Point hitPoint, Rect elementRect, double viewZoom) {
        var r = new Rect(elementRect.X + RelativeRect.X * elementRect.Width,
          elementRect.Y + RelativeRect.Y * elementRect.Height,
          RelativeRect.Width * elementRect.Width,
          RelativeRect.Height * elementRect.Height
        );
        return r.Contains(hitPoint);
      }

      /// <summary>
      /// The three corners are transformed, so the area may end up rotated. A hit needs the
      /// projection fractions of hitPoint along the top edge and the left edge both to lie in 0..1
      /// and neither to be NaN.
      /// </summary>
      public override bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom) {
        Vector basisX = matrix.BasisX().Normalized();
        Vector basisY = matrix.BasisY().Normalized();

        Point topLeft = matrix.Transform(bounds.Center(RelativeRect.TopLeft));
        Point topRight = matrix.Transform(bounds.Center(RelativeRect.TopRight));
        Point bottomLeft = matrix.Transform(bounds.Center(RelativeRect.BottomLeft));

        double xFactor = GeometryHelper.ClosestPointFractionLengthOnLineSegment(hitPoint, topLeft, topRight);
        double yFactor = GeometryHelper.ClosestPointFractionLengthOnLineSegment(hitPoint, topLeft, bottomLeft);

        return !double.IsNaN(xFactor) && !double.IsNaN(yFactor) &&
          xFactor >= 0 && xFactor <= 1 && yFactor >= 0 && yFactor <= 1;
      }
    }
    public class PointHandle : Handle {
      public Point RelativePosition { get; set; }
      public Vector Direction { get; set; }
      public double PixelDistance { get; set; }
      public double PixelRadius { get; set; }

      /// <summary>
      /// Both sides of the test are squared so no square root is taken. For example, PixelRadius 4
      /// at zoom 2 gives a radius of 2 and a threshold of 4. RelativePosition (1,1) puts the centre
      /// at the bottom-right corner of elementRect.
      /// </summary>
      public override bool HitTest(Point hitPoint, Rect elementRect, double viewZoom) {
        double r = PixelRadius / viewZoom;
        r *= r;
        var hitCenter = new Point(elementRect.X + RelativePosition.X * elementRect.Width,
          elementRect.Y + RelativePosition.Y * elementRect.Height);
        return hitPoint.DistanceSquared(hitCenter) <= r;
      }

      /// <summary>
      /// After transforming, the centre is pushed PixelDistance along Direction, measured on the
      /// normalized matrix axes, so the offset keeps its length whatever the matrix scale.
      /// </summary>
      public override bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom) {
        Vector basisX = matrix.BasisX().Normalized();
        Vector basisY = matrix.BasisY().Normalized();

        var translatedPosition = matrix.Transform(bounds.Center(RelativePosition));
        translatedPosition += (PixelDistance * Direction.X) * basisX + (PixelDistance * Direction.Y) * basisY;
        double r = PixelRadius / zoom;
        r *= r;
        return hitPoint.DistanceSquared(translatedPosition) <= r;
      }
    }

    public class LineHandle : Handle {
      public Point RelativePosition1 { get; set; }
      public Point RelativePosition2 { get; set; }
      public Vector Direction { get; set; }
      public double PixelDistance { get; set; }
      public double PixelRadius { get; set; }

      /// <summary>
      /// Both ends are scaled into elementRect, and the squared radius r is passed to the segment
      /// helper as its tolerance.
      /// </summary>
      public override bool HitTest(Point hitPoint, Rect elementRect, double viewZoom) {
        double r = PixelRadius / viewZoom;
        r *= r;
        var hitStart = new Point(elementRect.X + RelativePosition1.X * elementRect.Width,
          elementRect.Y + RelativePosition1.Y * elementRect.Height);
        var hitEnd = new Point(elementRect.X + RelativePosition2.X * elementRect.Width,
          elementRect.Y + RelativePosition2.Y * elementRect.Height);

        double fraction;
        Point closestPoint;
        double distSq;
        return GeometryHelper.GetClosestPointOnLineSegment(hitPoint, hitStart, hitEnd, r, out fraction, out closestPoint, out distSq);
      }

      /// <summary>
      /// Both endpoints get the same outward offset, which shifts the line parallel to itself
      /// before the squared distance to the segment is compared with r.
      /// </summary>
      public override bool HitTest(Point hitPoint, Rect bounds, Matrix matrix, double zoom) {
        Vector basisX = matrix.BasisX().Normalized();
        Vector basisY = matrix.BasisY().Normalized();

        var translatedPosition1 = matrix.Transform(bounds.Center(RelativePosition1));
        translatedPosition1 += (PixelDistance * Direction.X) * basisX + (PixelDistance * Direction.Y) * basisY;
        var translatedPosition2 = matrix.Transform(bounds.Center(RelativePosition2)) +
                                  (PixelDistance * Direction.X) * basisX + (PixelDistance * Direction.Y) * basisY;
        double r = PixelRadius / zoom;
        r *= r;
        return GeometryHelper.ClosestPointDistanceSquaredOnLineSegment(hitPoint, translatedPosition1, translatedPosition2) <= r;
      }
    }

    public void AddPointHandle(int identifier, Point relativePosition, Vector direction, double pixelDistance, double pixelRadius) {
      _handles.Add(identifier, new PointHandle() {
        Identifier = identifier,
        RelativePosition = relativePosition,
        Direction = direction,
        PixelDistance = pixelDistance,
        PixelRadius = pixelRadius
      });
    }

    public void AddLineHandle(int identifier, Point relativePosition1, Point relativePosition2, Vector direction, double pixelDistance, double pixelRadius) {
      _handles.Add(identifier, new LineHandle() {
        Identifier = identifier,
        RelativePosition1 = relativePosition1,
        RelativePosition2 = relativePosition2,
        Direction = direction,
        PixelDistance = pixelDistance,
        PixelRadius = pixelRadius
      });
    }

    public void AddAreaHandle(int identifier, Rect relativeRect) {
      _handles.Add(identifier, new AreaHandle() {
        Identifier = identifier,
        RelativeRect = relativeRect
      });
    }
    /// <summary>
    /// The object-keyed overloads store the handle under the given key without setting
    /// Handle.Identifier.
    /// </summary>
    public void AddPointHandle(object identifier, Point relativePosition, Vector direction, double pixelDistance, double pixelRadius) {
      _handles.Add(identifier, new PointHandle() {
        RelativePosition = relativePosition,
        Direction = direction,
        PixelDistance = pixelDistance,
        PixelRadius = pixelRadius
      });
    }

    public void AddLineHandle(object identifier, Point relativePosition1, Point relativePosition2, Vector direction, double pixelDistance, double pixelRadius) {
      _handles.Add(identifier, new LineHandle() {
        RelativePosition1 = relativePosition1,
        RelativePosition2 = relativePosition2,
        Direction = direction,
        PixelDistance = pixelDistance,
        PixelRadius = pixelRadius
      });
    }

    public void AddAreaHandle(object identifier, Rect relativeRect) {
      _handles.Add(identifier, new AreaHandle() {
        RelativeRect = relativeRect
      });
    }

    public Rect Bounds { get; set; }
    public CompositeTransform Transform { get; set; }
    public double Zoom { get; set; }

    /// <summary>
    /// Returns the first handle the dictionary enumeration reaches that reports a hit, so
    /// overlapping handles resolve by that order; null when none hits.
    /// </summary>
    public Handle HitTest(Point position, Rect elementRect, double viewZoom) {
      foreach (var pair in _handles) {
        if (pair.Value.HitTest(position, elementRect, viewZoom)) {
          return pair.Value;
        }
      }
      return null;
    }

    /// <summary>
    /// Same first-match rule, but returns the dictionary key rather than the handle, which also
    /// serves object-keyed handles.
    /// </summary>
    public object HitTest(Point position, Rect bounds, Matrix transform, double zoom) {
      foreach (var pair in _handles) {
        if (pair.Value.HitTest(position, bounds, transform, zoom)) {
          return pair.Key;
        }
      }
      return null;
    }
  }
}
