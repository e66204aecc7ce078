/*
 * Static WPF helpers for elements: composing a render-transform matrix, forcing layout at
 * unconstrained size, mirroring rotation angles, and walking up the visual tree to the topmost
 * element or a typed ancestor.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// Provides a set of helpers method to improve the understanding of framework element.
    /// </summary>
    public static class FrameworkElementHelper
    {
        /// <summary>
        /// Applies the transform to the element.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="translateX"></param>
        /// <param name="translateY"></param>
        /// <param name="scaleX"></param>
        /// <param name="scaleY"></param>
        /// <param name="rotateAngle"></param>
        public static void ApplyTransform(UIElement element, Double translateX = 0, Double translateY = 0, Double scaleX = 1.0, Double scaleY = 1.0, Double rotateAngle = 0)
        {
            if (element == null) throw new ArgumentNullException("element");

            Transform transform = element.RenderTransform;
            Matrix    matrix    = transform == null ? Matrix.Identity : transform.Value;
            // Scale, rotation (degrees, about the origin) and translation are appended after the
            // existing transform, so the scale also scales an existing offset: translate (10, 0)
            // with scaleX 2 becomes (20, 0).
            matrix.Scale(scaleX, scaleY);
            matrix.Rotate(rotateAngle);
            matrix.Translate(translateX, translateY);
            var matrixTransform = new MatrixTransform(matrix);
            matrixTransform.Freeze();
            element.RenderTransform = matrixTransform;
        }
        
        public static void EnsureArrangeInfinity(this FrameworkElement element)
        {
            if (element == null) return;

            // The element sizes to its content, is arranged at its desired size at the origin, and
            // layout is flushed synchronously.
            element.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            element.Arrange(new Rect(element.DesiredSize));
            element.UpdateLayout();
        }

        internal static double FlipAngleHorizontally(double angle)
        {
            // C# % keeps the sign, so -450 becomes -90; the fold then brings any angle into -180
            // to 180.
            angle = angle % 360;

            if (angle > 180)
                angle -= 360;
            else if (angle < -180)
                angle += 360;

            // Mirrors across the vertical axis: 30 becomes 150, and 270 folds to -90 and becomes
            // 270.
            return 180 - angle;
        }

        internal static double FlipAngleVertically(double angle)
        {
            angle = angle % 360;

            if (angle > 180)
                angle -= 360;
            else if (angle < -180)
                angle += 360;

            // Mirrors across the horizontal axis: 270 folds to -90 and becomes 90.
            return -angle;
        }

        /// <summary>
        /// Gets the root <see cref="FrameworkElement"/> this element belong to.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static FrameworkElement FindRootElement(FrameworkElement element)
        {
            for (FrameworkElement parent; element != null; element = parent)
            {
                // The walk stops at the first parent that is not a FrameworkElement, returning the
                // last one found; a null input returns null.
                parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
                if (parent == null)
                    return element;
            }
            return null;
        }

        /// <summary>
        /// Find visual parent of this type.
        /// </summary>
        /// <param name="element"></param>
        public static T FindVisualParent<T>(this FrameworkElement element) where T : FrameworkElement
        {
            DependencyObject parent = element;
            while (parent != null)
            {
                // The search begins with the parent, so the element itself is never returned; null
                // comes back when no ancestor is a T.
                parent = VisualTreeHelper.GetParent(parent);
                var match = parent as T;
                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }
    }
}
