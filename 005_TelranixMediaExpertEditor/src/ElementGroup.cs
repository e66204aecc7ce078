/*
 * Composes child elements into one element that draws through its children's collection, since the
 * group's output is the collection's output. IsSelected changes reported by items other than the
 * group, and every collection change, recompute two read-only flags: one for direct children and
 * one for any depth. UpdateBounds measures each child inside its transform, shifts all children so
 * the union of their boxes starts at the origin, and moves the group by the same offset so nothing
 * moves on the page. Visibility changes are passed on to each child.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Helpers;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// An element made of child elements (the first child is drawn on top).
    /// </summary>
    public class ElementGroup : ElementBase
    {
        // Read-only, as they follow the selection: the undo monitor records no step for them (a click that selects).
        private static readonly DependencyPropertyKey IsChildSelectedPropertyKey = DependencyProperty.RegisterReadOnly("IsChildSelected", typeof(bool), typeof(ElementGroup), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsChildSelectedProperty = IsChildSelectedPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey IsChildSelectedWithinPropertyKey = DependencyProperty.RegisterReadOnly("IsChildSelectedWithin", typeof(bool), typeof(ElementGroup), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsChildSelectedWithinProperty = IsChildSelectedWithinPropertyKey.DependencyProperty;

        private readonly ElementCollection _children;

        public ElementGroup()
        {
            _children = new ElementCollection();
            _children.SetParent(this, this);
            // The group renders whatever the child collection outputs, so it has no visual of its
            // own.
            InternalOuput = _children.Output;
            // Subclasses see the initial collection with a null old value; this runs inside the
            // base constructor, before any subclass constructor body.
            OnChildrenChanged(null, _children);
        }

        public ElementCollection Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Whether one of the direct children is selected.
        /// </summary>
        public bool IsChildSelected
        {
            get { return (bool)GetValue(IsChildSelectedProperty); }
        }

        /// <summary>
        /// Whether an element at any depth below is selected.
        /// </summary>
        public bool IsChildSelectedWithin
        {
            get { return (bool)GetValue(IsChildSelectedWithinProperty); }
        }

        /// <summary>
        /// Sizes the group to the bounds of its children and moves it where they are, keeping the
        /// children in place on the page.
        /// </summary>
        public void UpdateBounds()
        {
            var output = _children.Output;
            var bounds = Rect.Empty;
            foreach (var child in _children)
            {
                // RenderSize is read next, so each child's output is laid out first.
                FrameworkElementHelper.EnsureArrangeInfinity(child.Output);
                var size = child.Output.RenderSize;
                var transform = child.RenderTransform ?? Transform.Identity;
                // Each child's box is taken in group space; for example, 50x30 at (10,20) and
                // 20x20 at (40,5) give bounds X=10, Y=5, 50 wide, 45 high.
                bounds.Union(transform.TransformBounds(new Rect(size)));
            }
            // With no children there is nothing to fit, and the group keeps its size and place.
            if (bounds.IsEmpty)
                return;
            foreach (var child in _children)
            {
                var matrix = (child.RenderTransform ?? Transform.Identity).Value;
                // Translate appends the shift after the child's own transform, so in the example
                // the child at (10,20) lands at (0,15).
                matrix.Translate(-bounds.X, -bounds.Y);
                child.RenderTransform = new MatrixTransform(matrix);
            }
            var groupMatrix = (RenderTransform ?? Transform.Identity).Value;
            // Prepending applies the offset in the group's local space before its own rotation or
            // scale, so the group moves exactly where the children left; an unrotated group at
            // (100,100) goes to (110,105).
            groupMatrix.TranslatePrepend(bounds.X, bounds.Y);
            RenderTransform = new MatrixTransform(groupMatrix);
            Width = bounds.Width;
            Height = bounds.Height;
            // Width and Height changed, so the output must be measured again.
            output.InvalidateMeasure();
        }

        protected override void OnPropertyChanged(DocumentItem source, DocumentPropertyChangedEventArgs e)
        {
            if (e.Property == IsSelectedProperty && source != this)
                UpdateIsChildSelected();
            base.OnPropertyChanged(source, e);
        }

        protected override void OnCollectionChanged(DocumentItem source, DocumentCollectionChangedEventArgs e)
        {
            // Added or removed items may be selected, so both flags are recomputed.
            UpdateIsChildSelected();
            base.OnCollectionChanged(source, e);
        }

        protected override void OnIsVisibleInternalChanged()
        {
            base.OnIsVisibleInternalChanged();
            // The base updates the group first, then each child recomputes its own visibility from
            // it.
            foreach (var child in _children)
                child.UpdateIsVisibleInternal();
        }

        private void UpdateIsChildSelected()
        {
            // Only direct children count for this flag.
            SetValue(IsChildSelectedPropertyKey, _children.Any(c => c.IsSelected));
            var within = false;
            // The walk goes down through unselected elements and stops at the first selected one
            // found at any depth.
            ForEachChildElement(e =>
            {
                if (!e.IsSelected)
                    return TreeNavigationResult.ContinueWithChild;
                within = true;
                return TreeNavigationResult.Stop;
            });
            SetValue(IsChildSelectedWithinPropertyKey, within);
        }

        /// <summary>
        /// Default does nothing; subclasses override it to hook up the child collection.
        /// </summary>
        protected virtual void OnChildrenChanged(ElementCollection oldValue, ElementCollection newValue)
        {
        }
    }
}
