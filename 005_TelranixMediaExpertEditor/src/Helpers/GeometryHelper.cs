/*
 * Builds resized, rotated and combined WPF geometries whose bounds are moved back to the origin.
 * GenerateGeometry and ResizeRotateGeometry follow the same steps. Each reads the geometry's
 * current transform into a CanonicalDecomposition after a half-bounds shift, then clones the
 * geometry with its transform cleared. It overwrites scale (and, in GenerateGeometry, rotation) in
 * the decomposition and applies the resulting matrix. Finally it adds a translation so the
 * transformed bounds start at (0,0) and freezes the copy. SetGeometryAccordingToDocumentSize feeds
 * ResizeRotateGeometry a square sized from the document, GetGeometries maps element geometries
 * into a parent's coordinate space, and UnifyGeometries folds a sequence into one union.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.PropertySystem;

#endregion

namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// Helper methods to create, resize, rotate and combine geometries.
    /// </summary>
    public static class GeometryHelper
    {
        #region Fields (1)

        /// <summary>
        /// All containing geometry.
        /// </summary>
        internal static readonly Geometry FullGeometry;

        #endregion Fields

        #region Constructors (1)

        static GeometryHelper()
        {
            // A square from -1,000,000 to +1,000,000 on both axes; freezing makes the shared
            // static instance read-only.
            FullGeometry =
                new RectangleGeometry(new Rect(new Point(-1000000d, -1000000d), new Point(1000000d, 1000000d)));
            FullGeometry.Freeze();
        }

        #endregion Constructors

        #region Methods (6)

        /// <summary>
        /// A NaN size or angle keeps the value already held by the decomposition; the input
        /// geometry is only read, and a frozen transformed clone is returned.
        /// </summary>
        internal static Geometry GenerateGeometry(Geometry geometry,
            double geometryWidth = Double.NaN,
            double geometryHeight = Double.NaN,
            double rotationAngle = Double.NaN,
            bool useGeometryRatio = false)
        {
            // Get the corresponding matrix
            CanonicalDecomposition geometryDecomposition = GetGeometryDecomposition(geometry);

            // Kept because its Bounds still include the original transform, which the ratio branch
            // needs after the clone's transform is cleared.
            Geometry originalGeometry = geometry;

            // Work on a safe copy
            geometry = geometry.Clone();
            // With no transform, the clone's Bounds are the raw geometry size, which every scale
            // division below uses as its denominator.
            geometry.Transform = null;
            if (!double.IsNaN(rotationAngle))
            {
                geometryDecomposition.RotationAngle = rotationAngle;
            }

            // Ratio mode shrinks the requested size by the original aspect. Example: original
            // bounds 200×100 give ratios 1 and 0.5, so a 50×50 request targets 50×25; with raw
            // clone bounds 20×10 both scales become 2.5.
            if (useGeometryRatio && !double.IsNaN(geometryWidth) && !double.IsNaN(geometryHeight))
            {
                // first, we need to normalize the original width and height to get proper ratio form the original geometry
                var originalRect = originalGeometry.Bounds;
                Size originalSize = originalRect.Size;
                // Dividing by the larger side puts both ratios in 0..1 with the longer side at
                // exactly 1.
                double max = Math.Max(originalSize.Width, originalSize.Height);
                double ratioWidth = originalSize.Width/max;
                double ratioHeight = originalSize.Height/max;

                // Second, we adjust the geometryWidht and geometryHeight with the new scale to get the new geometryWidth/Height ! 
                Rect geometryRect = geometry.Bounds;
                Size geometrySize = geometryRect.Size;
                geometryDecomposition.ScaleX = (geometryWidth*ratioWidth)/geometrySize.Width;
                geometryDecomposition.ScaleY = (geometryHeight*ratioHeight)/geometrySize.Height;
            }
            else
            {
                // Each dimension is scaled independently; example: raw width 40 and geometryWidth
                // 100 give ScaleX 2.5.
                if (!double.IsNaN(geometryWidth))
                {
                    geometryDecomposition.ScaleX = geometryWidth/geometry.Bounds.Width;
                }
                if (!double.IsNaN(geometryHeight))
                {
                    geometryDecomposition.ScaleY = geometryHeight/geometry.Bounds.Height;
                }
            }

            Matrix matrix = geometryDecomposition.Value;
            var transform = new MatrixTransform(geometryDecomposition.Value);

            geometry.Transform = transform;

            // Bounds now reflect the new transform; translating by their negated left and top
            // moves the result so its bounds start at the origin, e.g. bounds at (-30,-12) get a
            // (+30,+12) shift.
            Rect r = geometry.Bounds;
            matrix.Translate(-r.Left, -r.Top);
            // Matrix is a value type, so the shifted copy has to be assigned back for the
            // transform to change.
            transform.Matrix = matrix;

            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// Returns flattened copies of each element's geometry in parent's coordinates, in element
        /// order; elements whose Geometry is null are left out, so the list can be shorter than the
        /// input.
        /// </summary>
        internal static List<Geometry> GetGeometries(IEnumerable<ElementBase> elements, FrameworkElement parent)
        {
            if (elements == null)
                throw new ArgumentNullException("elements");
            if (parent == null)
                throw new ArgumentNullException("parent");

            var geometries = new List<Geometry>();

            // Get Flatten Path and apply transform of each elements
            foreach (ElementBase elem in elements)
            {
                Geometry t = elem.Geometry;

                if (t != null)
                {
                    t = t.Clone();

                    // Runs on the element's output visual before its transform to parent is read.
                    FrameworkElementHelper.EnsureArrangeInfinity(elem.Output);
                    // The GeneralTransform from TransformToVisual is cast to Transform; a result
                    // of any other kind makes the cast throw.
                    t.Transform = (Transform) elem.Output.TransformToVisual(parent);
                    // Flattening turns curves into line segments and bakes in the transform just
                    // set.
                    geometries.Add((Geometry) t.GetFlattenedPathGeometry());
                }
            }

            return geometries;
        }

        /// <summary>
        /// Reads the transform (identity if none), appends a translation by minus half the
        /// transformed bounds width and height, and decomposes that matrix. Example: bounds 100×40
        /// append a (-50,-20) shift.
        /// </summary>
        private static CanonicalDecomposition GetGeometryDecomposition(Geometry geometry)
        {
            if (geometry == null)
                throw new ArgumentNullException("geometry");

            Transform transform = geometry.Transform;
            Matrix matrix = transform == null ? Matrix.Identity : transform.Value;
            Rect r = geometry.Bounds;
            matrix.Translate(-(r.Right - r.Left)/2.0, -(r.Bottom - r.Top)/2.0);

            return new CanonicalDecomposition(matrix);
        }

        /// <summary>
        /// Resizes and rotates a geometry using it's own width/height and transform.
        /// </summary>
        /// <param name="source">The source geometry.</param>
        /// <param name="desiredSize">The new expected size.</param>
        /// <returns>A new instance of the geometry.</returns>
        public static Geometry ResizeRotateGeometry(Geometry source, Size desiredSize)
        {
            // A zero width or height would make the scale divisions below divide by zero, so such
            // a source yields Geometry.Empty instead.
            if (source == null)
                throw new ArgumentNullException("source");

            // Condition to avoid any NaN problems while computing ratio
            if (source.Bounds.Width == 0 ||  source.Bounds.Height == 0)
				return Geometry.Empty;

            // Get the corresponding matrix
            Transform transform = source.Transform;
            // Same decomposition as GetGeometryDecomposition, inlined; only the scale parts are
            // replaced afterwards, the rest comes from the source transform.
            var matrix = transform == null ? Matrix.Identity : transform.Value;
            Rect r = source.Bounds;
            matrix.Translate(-(r.Right - r.Left) / 2.0, -(r.Bottom - r.Top) / 2.0);

            CanonicalDecomposition geometryDecomposition = new CanonicalDecomposition(matrix);

            // Work on a safe copy
            source = source.Clone();
            source.Transform = null;
            // Example: raw bounds 10×20 and desiredSize 50×50 give ScaleX 5 and ScaleY 2.5.
            geometryDecomposition.ScaleX = desiredSize.Width / source.Bounds.Width;
            geometryDecomposition.ScaleY = desiredSize.Height / source.Bounds.Height;
            matrix = geometryDecomposition.Value;
            var transform2 = new MatrixTransform(geometryDecomposition.Value);

            // Do the transform stuff 
            source.Transform = transform2;
            // Shifts the transformed bounds to the origin and writes the copied matrix back, as in
            // GenerateGeometry.
            r = source.Bounds;
            matrix.Translate(-r.Left, -r.Top);
            transform2.Matrix = matrix;

            source.Freeze();
            return source;
        }

        /// <summary>
        /// Replaces the context's geometry with one scaled to a square of 5% of the document's
        /// larger side, using a unit ellipse when none is stored. Example: a 1920×1080 document
        /// gives 96×96.
        /// </summary>
        internal static void SetGeometryAccordingToDocumentSize(Document document, PropertyContext propertyContext)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (propertyContext == null)
                throw new ArgumentNullException("propertyContext");

            Geometry geometry = (propertyContext.GetValue(CommonProperties.GeometryProperty) as Geometry) ?? new EllipseGeometry(new Rect(new Point(0d, 0d), new Size(1d, 1d)));
            double bestSize = Math.Max(document.Width, document.Height)*0.05;
            geometry = ResizeRotateGeometry(geometry, new Size(bestSize, bestSize));
            propertyContext.SetValue(CommonProperties.GeometryProperty, geometry);
        }

        internal static Geometry UnifyGeometries(IEnumerable<Geometry> geometries)
        {
            // Each step wraps the running result in a CombinedGeometry with its default union
            // mode, giving a nested chain ((Empty∪g1)∪g2)…; an empty sequence returns
            // Geometry.Empty.
            return geometries.Aggregate(Geometry.Empty, (current, g) => new CombinedGeometry(current, g));
        }

        #endregion Methods
    }
}
