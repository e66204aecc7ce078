/*
 * Lays children out left to right in one row, using the full height given, and collapses the
 * children that do not fit to zero width. RemoveDirection picks which end gives way. With First,
 * children are fitted starting from the last one, so the leading ones vanish. Otherwise they are
 * fitted from the first one, so the trailing ones vanish. Measure and arrange walk the children in
 * the same order. Arrange then places them in their normal index order, so the visual order never
 * changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BRAVATRO.Shell.Controls
{
    public class SizeStackPanel : Panel
    {
        // Methods

        #region ()

        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = 0D;
            bool overflowed = false;
            Size[] sizes = new Size[base.Children.Count];
            // Walk order only: with 3 children and First, index runs 2, 1, 0; with Last it runs 0,
            // 1, 2.
            int index = (RemoveDirection == RemoveDirection.First) ? (base.Children.Count - 1) : 0;
            int step = (RemoveDirection == RemoveDirection.First) ? -1 : 1;
            while ((index > -1) && (index < base.Children.Count))
            {
                UIElement element = base.Children[index];
                Size desiredSize = new Size(element.DesiredSize.Width, finalSize.Height);
                double right = x + desiredSize.Width;
                // The |= makes overflow sticky, so once one child overflows, every later child in
                // walk order is collapsed. For example, with width 100 and children 60, 50, 30
                // under Last, the 60 fits, the 50 overflows at 110, and the 30 is also zeroed even
                // though 90 would fit.
                overflowed |= right > finalSize.Width;
                if (overflowed)
                {
                    desiredSize.Width = 0D;
                }
                else
                {
                    x = right;
                }
                sizes[index] = desiredSize;
                index += step;
            }
            // The second pass places children by index, so collapsed children sit at their own
            // position with zero width.
            x = 0D;
            for (index = 0; index < sizes.Length; index++)
            {
                Size size = sizes[index];
                base.Children[index].Arrange(new Rect(x, 0D, size.Width, size.Height));
                x += size.Width;
            }
            return new Size(x, finalSize.Height);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double x = 0D;
            double maxHeight = 0D;
            // The cast throws InvalidCastException if any child is not a FrameworkElement.
            var collection = Children.Cast<FrameworkElement>();
            if (RemoveDirection == RemoveDirection.First)
            {
                collection = collection.Reverse();
            }
            foreach (FrameworkElement element in collection)
            {
                element.Measure(availableSize);
                Size desiredSize = element.DesiredSize;
                double right = x + desiredSize.Width;
                // Measuring stops at the first child whose right edge reaches or passes the
                // available width. Later children are neither measured nor counted in the height.
                if (right >= availableSize.Width)
                {
                    break;
                }
                x = right;
                maxHeight = Math.Max(maxHeight, desiredSize.Height);
            }
            return new Size(x, maxHeight);
        }

        #endregion ()

        #region RemoveDirection

        /// <summary>
        /// Defaults to Last. Because of its metadata, changing it re-measures and re-arranges the
        /// panel's parent.
        /// </summary>
        public RemoveDirection RemoveDirection
        {
            get { return (RemoveDirection)GetValue(RemoveDirectionProperty); }
            set { SetValue(RemoveDirectionProperty, value); }
        }

        #endregion RemoveDirection

        // Nested Types

        #region ElementRect

        private struct ElementRect
        {
            public FrameworkElement Element;
            public Rect Rect;
        }

        #endregion ElementRect

        // Fields
        #region RemoveDirectionProperty

        public static readonly DependencyProperty RemoveDirectionProperty =
            DependencyProperty.Register("RemoveDirection", typeof(RemoveDirection),
            typeof(SizeStackPanel),
            new FrameworkPropertyMetadata(RemoveDirection.Last, FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));

        #endregion RemoveDirectionProperty
    }
}
