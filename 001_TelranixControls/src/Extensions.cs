/*
 * Provides WPF helpers: a reflection-based deep copy, a substring test with a chosen comparison,
 * affine matrix inversion, a visual-tree ancestry check, extraction of a matrix from a general
 * transform, and cloning and value-equality checks for brushes and transforms. BrushEquals
 * dispatches on the concrete brush type to per-type comparers. Those comparers share
 * BaseBrushEquals, which calls TransformEquals for the brush transforms. TransformEquals
 * dispatches on the transform type in the same way and recurses through groups, and CloneTransform
 * mirrors that dispatch, falling back to DeepCopy for other kinds. No state is shared: every
 * method is static and works only on its arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using System.Reflection;
using System.Windows.Markup;

namespace Telranix.Controls
{
    internal static class Extensions
    {
        #region Action
        /// <summary>
        /// Runs action on each element in enumeration order; it takes the non-generic IEnumerable
        /// so DeepCopy can walk any IList. An empty sequence does nothing, and a null items throws
        /// as soon as the foreach starts.
        /// </summary>
        public static void ForEach(this System.Collections.IEnumerable items, Action<Object> action)
        {
            foreach (object obj in items) action(obj);
        }

        /// <summary>
        /// Copies obj recursively. Strings and boxed values are returned as they are. Lists are
        /// rebuilt element by element. Any other object is recreated with its parameterless
        /// constructor, and each public instance property that can be both read and written is
        /// copied through a recursive call. Fields and read-only properties are not copied, so the
        /// new object keeps whatever its constructor gives them.
        /// </summary>
        public static T DeepCopy<T>(this T obj) where T : class 
        {
            if (obj == null)
                return null;
            var objType = obj.GetType();
            if (objType.IsValueType || objType == typeof(string))
                return obj;
            // Any IList, such as a List<T>, is rebuilt as a new instance of the same runtime type
            // with each element deep-copied in order; it returns here, so the property loop below
            // never runs for lists.
            if (typeof(IList).IsAssignableFrom(objType))
            {
                var collection = (IList)Activator.CreateInstance(objType);
                ((IList)obj).ForEach(o => collection.Add(o.DeepCopy()));
                return (T)collection;
            }

            // The fresh instance also supplies each property's starting value for the comparison
            // below.
            object retval = Activator.CreateInstance(obj.GetType());
            foreach (PropertyInfo p in objType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Avoid NotSupportedExceptions and InvalidOperationExceptions
                if (p.CanRead && p.CanWrite)
                {
                    object propertyValue = p.GetValue(obj, null);
                    object defaultValue = p.GetValue(retval, null);
                    // This is a reference comparison on object, so a property that is null on both
                    // sides, or holds the very same instance, is not set again.
                    if (propertyValue != defaultValue)
                        p.SetValue(retval, DeepCopy(propertyValue), null);
                }
            }
            return (T)retval;
        }

        /// <summary>
        /// Substring test with a chosen comparison: "Hello".Contains("ELL",
        /// StringComparison.OrdinalIgnoreCase) gets IndexOf 1 and so returns true. An empty value
        /// yields index 0 and thus true.
        /// </summary>
        public static bool Contains(this string s, string value, StringComparison comparison)
        {
            return s.IndexOf(value, comparison) >= 0;
        }
        #endregion
        
        #region Matrix
        /// <summary>
        /// Inverts the 2x2 linear part and the offsets with the closed-form adjugate formula.
        /// Because Matrix is a struct, m is a copy of the caller's value, so rewriting its fields
        /// leaves the original untouched. Example: scale 2 with offset (4,6) gives determinant 4,
        /// M11 = M22 = 0.5 and offsets (-2,-3), which maps (4,6) back to (0,0).
        /// </summary>
        public static bool Invert(this Matrix m, out Matrix outputMatrix)
        {
            var determinent = m.M11 * m.M22 - m.M12 * m.M21;
            // A zero determinant means the transform flattens the plane onto a line or a point, so
            // no inverse exists; the input is handed back unchanged together with false.
            if (determinent == 0)
            {
                outputMatrix = m;
                return false;
            }
            // oldMatrix keeps the original coefficients because each assignment below overwrites a
            // field that later lines still read.
            var oldMatrix = m;
            m.M11 = oldMatrix.M22 / determinent;
            m.M12 = -1.0 * oldMatrix.M12 / determinent;
            m.M21 = -1.0 * oldMatrix.M21 / determinent;
            m.M22 = oldMatrix.M11 / determinent;
            // The new offsets are the old offsets run through the inverted linear part and
            // negated, so the inverse also undoes the translation.
            m.OffsetX = (oldMatrix.OffsetY * oldMatrix.M21 - oldMatrix.OffsetX * oldMatrix.M22) / determinent;
            m.OffsetY = (oldMatrix.OffsetX * oldMatrix.M12 - oldMatrix.OffsetY * oldMatrix.M11) / determinent;
            outputMatrix = m;
            return true;
        }
        #endregion

        #region Relations
        /// <summary>
        /// Walks up the visual tree starting at visual's parent, so an element is never its own
        /// descendant. The walk returns false at the root, or at the first ancestor that is not a
        /// UIElement, because the as cast turns that ancestor into null.
        /// </summary>
        public static bool IsDescendantOf(this UIElement visual, UIElement parent)
        {
            var v = VisualTreeHelper.GetParent(visual) as UIElement;
            while (v != null)
            {
                if (v == parent) return true;
                v = VisualTreeHelper.GetParent(v) as UIElement;
            }
            return false;
        }
        #endregion
        
        #region Transforms
        /// <summary>
        /// Returns the object itself when it already is an affine Transform, otherwise null;
        /// nothing is converted.
        /// </summary>
        public static Transform AffineTransform(this GeneralTransform transform)
        {
            return transform as Transform;
        }

        /// <summary>
        /// Builds an affine matrix by mapping the origin and the two unit points. p0 gives the
        /// offsets, and p1 - p0 and p2 - p0 give the images of the x and y unit vectors. Example:
        /// scale 2 then translate (5,3) maps the points to (5,3), (7,3) and (5,5), giving
        /// Matrix(2,0,0,2,5,3). The result reproduces the transform exactly only when the transform
        /// is affine.
        /// </summary>
        public static Matrix Value(this GeneralTransform transform)
        {
            Point p0 = new Point(0, 0);
            Point p1 = new Point(1, 0);
            Point p2 = new Point(0, 1);

            p0 = transform.Transform(p0);
            p1 = transform.Transform(p1);
            p2 = transform.Transform(p2);

            return new Matrix(p1.X - p0.X, p1.Y - p0.Y, p2.X - p0.X, p2.Y - p0.Y, p0.X, p0.Y);
        }

        #endregion

        #region Brush Utilities
        /// <summary>
        /// Copies the brush with its current, possibly animated, property values. It freezes the
        /// copy when it can, which makes the copy unmodifiable and usable from other threads; a
        /// copy that cannot be frozen is returned unfrozen. Null maps to null.
        /// </summary>
        public static Brush CloneBrush(this Brush brush)
        {
            if (brush == null)
                return null;
            var retval = brush.CloneCurrentValue();
            if (retval.CanFreeze)
                retval.Freeze();
            return retval;
        }

        /// <summary>
        /// Copies colour and opacity, and passes both transforms through CloneTransform so the new
        /// brush gets its own transform objects.
        /// </summary>
        private static SolidColorBrush CloneSolidColorBrush(this SolidColorBrush solidColorBrush)
        {
            if (solidColorBrush == null)
                return null;
            return new SolidColorBrush
            {
                Color = solidColorBrush.Color,
                Opacity = solidColorBrush.Opacity,
                RelativeTransform = CloneTransform(solidColorBrush.RelativeTransform),
                Transform = CloneTransform(solidColorBrush.Transform)
            };
        }

        /// <summary>
        /// Carries over geometry, interpolation, spread and mapping settings, opacity and copies of
        /// both transforms.
        /// </summary>
        private static LinearGradientBrush CloneLinearGradientBrush(this LinearGradientBrush linearGradientBrush)
        {
            if (linearGradientBrush == null)
                return null;

            var retval = new LinearGradientBrush
            {
                StartPoint = linearGradientBrush.StartPoint,
                EndPoint = linearGradientBrush.EndPoint,

                ColorInterpolationMode = linearGradientBrush.ColorInterpolationMode,
                SpreadMethod = linearGradientBrush.SpreadMethod,
                MappingMode = linearGradientBrush.MappingMode,

                Opacity = linearGradientBrush.Opacity,
                RelativeTransform = CloneTransform(linearGradientBrush.RelativeTransform),
                Transform = CloneTransform(linearGradientBrush.Transform)
            };
            // Stops are copied one by one in their original order, so the copy holds no
            // GradientStop shared with the source.
            foreach (var stop in linearGradientBrush.GradientStops)
            {
                retval.GradientStops.Add(CloneGradientStop(stop));
            }
            return retval;
        }

        /// <summary>
        /// Same approach as the linear copy, with centre, radii and gradient origin in place of the
        /// start and end points.
        /// </summary>
        private static RadialGradientBrush CloneRadialGradientBrush(this RadialGradientBrush radialGradientBrush)
        {
            if (radialGradientBrush == null)
                return null;

            var retval = new RadialGradientBrush
            {
                Center = radialGradientBrush.Center,
                RadiusX = radialGradientBrush.RadiusX,
                RadiusY = radialGradientBrush.RadiusY,
                GradientOrigin = radialGradientBrush.GradientOrigin,

                ColorInterpolationMode = radialGradientBrush.ColorInterpolationMode,
                SpreadMethod = radialGradientBrush.SpreadMethod,
                MappingMode = radialGradientBrush.MappingMode,

                Opacity = radialGradientBrush.Opacity,
                RelativeTransform = CloneTransform(radialGradientBrush.RelativeTransform),
                Transform = CloneTransform(radialGradientBrush.Transform)
            };
            foreach (var stop in radialGradientBrush.GradientStops)
            {
                retval.GradientStops.Add(CloneGradientStop(stop));
            }
            return retval;
        }

        /// <summary>
        /// Only Color and Offset are carried over; any other state on the stop stays at its
        /// default.
        /// </summary>
        private static GradientStop CloneGradientStop(this GradientStop gradientStop)
        {
            if (gradientStop == null)
                return null;
            return new GradientStop
            {
                Color = gradientStop.Color,
                Offset = gradientStop.Offset,

            };
        }

        /// <summary>
        /// Compares by value rather than by reference. Distinct instances are equal only when both
        /// are solid, both linear or both radial brushes with matching settings. Any other pairing,
        /// including two distinct brushes of another type such as ImageBrush, counts as different.
        /// </summary>
        public static bool BrushEquals(this Brush firstBrush, Brush secondBrush)
        {
            // They're both null
            if (firstBrush == null && secondBrush == null)
                return true;

            // One but not both are null
            if (firstBrush == null || secondBrush == null)
                return false;

            // They're the same exact instance
            if (firstBrush == secondBrush)
                return true;

            // They're both SolidColorBrushes
            var firstSolidColorBrush = firstBrush as SolidColorBrush;
            var secondSolidColorBrush = secondBrush as SolidColorBrush;
            // The as casts give null for other types, so a branch is taken only when both brushes
            // have that type; a solid brush compared with a gradient brush falls through to the
            // final false.
            if (firstSolidColorBrush != null && secondSolidColorBrush != null)
                return SolidColorBrushEquals(firstSolidColorBrush, secondSolidColorBrush);

            // They're both LinearGradientBrushes
            var firstLinearGradientBrush = firstBrush as LinearGradientBrush;
            var secondLinearGradientBrush = secondBrush as LinearGradientBrush;
            if (firstLinearGradientBrush != null && secondLinearGradientBrush != null)
                return LinearGradientBrushEquals(firstLinearGradientBrush, secondLinearGradientBrush);

            // They're both RadialGradientBrushes
            var firstRadialGradientBrush = firstBrush as RadialGradientBrush;
            var secondRadialGradientBrush = secondBrush as RadialGradientBrush;
            if (firstRadialGradientBrush != null && secondRadialGradientBrush != null)
                return RadialGradientBrushEquals(firstRadialGradientBrush, secondRadialGradientBrush);

            // They're different
            return false;
        }

        /// <summary>
        /// Compares the settings every brush has. TransformEquals treats two null transforms as
        /// equal, so brushes without transforms still match.
        /// </summary>
        private static bool BaseBrushEquals(Brush firstBrush, Brush secondBrush)
        {
            return firstBrush.Opacity == secondBrush.Opacity &&
                firstBrush.RelativeTransform.TransformEquals(secondBrush.RelativeTransform) &&
                firstBrush.Transform.TransformEquals(secondBrush.Transform);
        }

        private static bool SolidColorBrushEquals(SolidColorBrush firstBrush, SolidColorBrush secondBrush)
        {
            return firstBrush.Color == secondBrush.Color &&
                BaseBrushEquals(firstBrush, secondBrush);
        }

        /// <summary>
        /// Exact comparison of colour and offset: stops at 0.5 and at 0.50000001 differ.
        /// </summary>
        private static bool GradientStopEquals(this GradientStop firstStop, GradientStop secondStop)
        {
            return firstStop.Color == secondStop.Color &&
                firstStop.Offset == secondStop.Offset;
        }

        /// <summary>
        /// Order-sensitive: stops are compared pairwise by index, so the same stops listed in
        /// another order count as different.
        /// </summary>
        private static bool GradientStopsEquals(GradientStopCollection firstCollection, GradientStopCollection secondCollection)
        {
            if (firstCollection.Count != secondCollection.Count)
                return false;

            for (var i = 0; i < firstCollection.Count; i++)
            {
                if (!GradientStopEquals(firstCollection[i], secondCollection[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Shared check for both gradient kinds. The cheap enum comparisons come first and the
        /// stop-by-stop loop comes last, so &amp;&amp; stops at the first mismatch.
        /// </summary>
        private static bool GradientBrushEquals(GradientBrush firstBrush, GradientBrush secondBrush)
        {
            return firstBrush.ColorInterpolationMode == secondBrush.ColorInterpolationMode &&
                firstBrush.MappingMode == secondBrush.MappingMode &&
                firstBrush.SpreadMethod == secondBrush.SpreadMethod &&
                BaseBrushEquals(firstBrush, secondBrush) &&
                GradientStopsEquals(firstBrush.GradientStops, secondBrush.GradientStops);
        }

        private static bool LinearGradientBrushEquals(LinearGradientBrush firstBrush, LinearGradientBrush secondBrush)
        {
            return firstBrush.StartPoint == secondBrush.StartPoint &&
                firstBrush.EndPoint == secondBrush.EndPoint &&
                GradientBrushEquals(firstBrush, secondBrush);
        }

        private static bool RadialGradientBrushEquals(RadialGradientBrush firstBrush, RadialGradientBrush secondBrush)
        {
            return firstBrush.Center == secondBrush.Center &&
                firstBrush.GradientOrigin == secondBrush.GradientOrigin &&
                firstBrush.RadiusX == secondBrush.RadiusX &&
                firstBrush.RadiusY == secondBrush.RadiusY &&
                GradientBrushEquals(firstBrush, secondBrush);
        }
        #endregion

        #region Transform Utilities
        /// <summary>
        /// Uses the same type dispatch as BrushEquals. Two transforms of the same listed type are
        /// compared field by field, and groups are compared recursively. A matching pair of the
        /// same type never reaches the matrix test, so RotateTransforms of 0 and 360 degrees count
        /// as different.
        /// </summary>
        public static bool TransformEquals(this Transform firstTransform, Transform secondTransform)
        {
            // They're both null
            if (firstTransform == null && secondTransform == null)
                return true;

            // One but not both are null
            if (firstTransform == null || secondTransform == null)
                return false;

            // They're the same exact instance
            if (firstTransform == secondTransform)
                return true;

            // They're both TranslateTransforms
            var firstTranslateTransform = firstTransform as TranslateTransform;
            var secondTranslateTransform = secondTransform as TranslateTransform;
            if (firstTranslateTransform != null && secondTranslateTransform != null)
                return TranslateTransformEquals(firstTranslateTransform, secondTranslateTransform);

            // They're both RotateTransforms
            var firstRotateTransform = firstTransform as RotateTransform;
            var secondRotateTransform = secondTransform as RotateTransform;
            if (firstRotateTransform != null && secondRotateTransform != null)
                return RotateTransformEquals(firstRotateTransform, secondRotateTransform);

            // They're both ScaleTransforms
            var firstScaleTransform = firstTransform as ScaleTransform;
            var secondScaleTransform = secondTransform as ScaleTransform;
            if (firstScaleTransform != null && secondScaleTransform != null)
                return ScaleTransformEquals(firstScaleTransform, secondScaleTransform);

            // They're both SkewTransforms
            var firstSkewTransform = firstTransform as SkewTransform;
            var secondSkewTransform = secondTransform as SkewTransform;
            if (firstSkewTransform != null && secondSkewTransform != null)
                return SkewTransformEquals(firstSkewTransform, secondSkewTransform);

            // They're both MatrixTransforms
            var firstMatrixTransform = firstTransform as MatrixTransform;
            var secondMatrixTransform = secondTransform as MatrixTransform;
            if (firstMatrixTransform != null && secondMatrixTransform != null)
                return MatrixTransformEquals(firstMatrixTransform, secondMatrixTransform);

            // They're both TransformGroups
            var firstTransformGroup = firstTransform as TransformGroup;
            var secondTransformGroup = secondTransform as TransformGroup;
            if (firstTransformGroup != null && secondTransformGroup != null)
                return TransformGroupEquals(firstTransformGroup, secondTransformGroup);

            // They are different transform types, or else have not been covered above.  
            // Last test is to see if they are equivalent, i.e. if fill out the group's 
            // matrix, it might match.
            var firstGroup = new TransformGroup();
            firstGroup.Children.Add(firstTransform);

            var secondGroup = new TransformGroup();
            secondGroup.Children.Add(secondTransform);

            return firstGroup.Value == secondGroup.Value;
        }

        /// <summary>
        /// Matrix is a struct, so == compares all six coefficients exactly.
        /// </summary>
        private static bool MatrixTransformEquals(MatrixTransform firstTransform, MatrixTransform secondTransform)
        {
            return firstTransform.Matrix == secondTransform.Matrix;
        }

        private static bool RotateTransformEquals(RotateTransform firstTransform, RotateTransform secondTransform)
        {
            return firstTransform.Angle == secondTransform.Angle &&
                firstTransform.CenterX == secondTransform.CenterX &&
                firstTransform.CenterY == secondTransform.CenterY;
        }

        private static bool ScaleTransformEquals(ScaleTransform firstTransform, ScaleTransform secondTransform)
        {
            return firstTransform.ScaleX == secondTransform.ScaleX &&
                firstTransform.ScaleY == secondTransform.ScaleY &&
                firstTransform.CenterX == secondTransform.CenterX &&
                firstTransform.CenterY == secondTransform.CenterY;
        }

        private static bool SkewTransformEquals(SkewTransform firstTransform, SkewTransform secondTransform)
        {
            return firstTransform.AngleX == secondTransform.AngleX &&
                firstTransform.AngleY == secondTransform.AngleY &&
                firstTransform.CenterX == secondTransform.CenterX &&
                firstTransform.CenterY == secondTransform.CenterY;
        }

        /// <summary>
        /// Children are compared pairwise in order, recursing through TransformEquals, so nested
        /// groups are handled and a reordered group counts as different.
        /// </summary>
        private static bool TransformGroupEquals(TransformGroup firstTransform, TransformGroup secondTransform)
        {
            if (firstTransform.Children.Count != secondTransform.Children.Count)
                return false;

            for (var i = 0; i < firstTransform.Children.Count; i++)
            {
                if (!TransformEquals(firstTransform.Children[i], secondTransform.Children[i]))
                    return false;
            }
            return true;
        }

        private static bool TranslateTransformEquals(TranslateTransform firstTransform, TranslateTransform secondTransform)
        {
            return firstTransform.X == secondTransform.X &&
                firstTransform.Y == secondTransform.Y;
        }
        
        /// <summary>
        /// Builds a fresh transform of the same kind from its defining properties, recursing into
        /// groups so that each child is copied too. Null maps to null. Kinds not handled here fall
        /// through to DeepCopy, which copies their public read/write properties by reflection.
        /// </summary>
        public static Transform CloneTransform(this Transform transform)
        {
            if (transform == null) 
                return null;
            var translateTransform = transform as TranslateTransform;
            if (translateTransform != null)
                return new TranslateTransform { X = translateTransform.X, Y = translateTransform.Y };

            var rotateTransform = transform as RotateTransform;
            if (rotateTransform != null)
                return new RotateTransform { Angle = rotateTransform.Angle, CenterX = rotateTransform.CenterX, CenterY = rotateTransform.CenterY };

            var scaleTransform = transform as ScaleTransform;
            if (scaleTransform != null)
                return new ScaleTransform { ScaleX = scaleTransform.ScaleX, ScaleY = scaleTransform.ScaleY, CenterX = scaleTransform.CenterX, CenterY = scaleTransform.CenterY };

            var skewTransform = transform as SkewTransform;
            if (skewTransform != null)
                return new SkewTransform { AngleX = skewTransform.AngleX, AngleY = skewTransform.AngleY, CenterX = skewTransform.CenterX, CenterY = skewTransform.CenterY };

            var matrixTransform = transform as MatrixTransform;
            // Matrix is a value type, so this assignment copies the coefficients.
            if (matrixTransform != null)
                return new MatrixTransform { Matrix = matrixTransform.Matrix };

            var transformGroup = transform as TransformGroup;
            if (transformGroup != null)
            {
                var copiedTransformGroup = new TransformGroup();
                foreach (var child in transformGroup.Children)
                {
                    copiedTransformGroup.Children.Add(CloneTransform(child));
                }
                return copiedTransformGroup;
            }
            return transform.DeepCopy();

        }
        #endregion
    }
}
