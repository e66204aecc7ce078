/*
 * Static helpers that edit a tree of ElementBase items, where an ElementGroup holds an ordered
 * Children collection and each item has a LogicalParent and a rendered Output. The helpers create
 * elements, find where new items go, hit-test, name items, group, ungroup and re-order items,
 * rasterize a selection into one bitmap element and rotate a document. Every reparenting path goes
 * through MoveElementsToGroup. It sorts the items with SortElementByZOrder, takes a new
 * RenderTransform from ComputeMoveTransform while the item is still in its old parent, and then
 * removes and re-inserts the item. Index arithmetic throughout relies on each item's position in
 * its parent's Children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Effects;
using Telranix.MediaExpert.Editor.PropertySystem;

namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// Provides a set of helper methods to work with the document.
    /// </summary>
    public static class DocumentHelper
    {
        /// <summary>
        /// Adds the specified <see cref="DecoratorBase"/> to the <see cref="ElementBase"/>.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="decorator"></param>
        public static void AddDecorator(ElementBase element, DecoratorBase decorator)
        {
            if (element == null) throw new ArgumentNullException("element");
            if (decorator == null) throw new ArgumentNullException("decorator");

            // Element.Decorator holds nothing, a single decorator or a DecoratorGroup; when it is
            // not a group, a new group replaces it and keeps the old decorator as its first child.
            DecoratorBase decoratorBase    = element.Decorator;
            var           decoratorGroup = decoratorBase as DecoratorGroup;

            if (decoratorGroup == null)
            {
                element.Decorator = decoratorGroup = new DecoratorGroup();
                if (decoratorBase != null)
                {
                    decoratorGroup.Children.Add(decoratorBase);
                }
            }

            // Selection is cleared on the decorators reached through ForEachChildDecorator before
            // the new decorator is added as selected, so the newly added decorator ends up as the
            // selected one.
            decoratorGroup.ForEachChildDecorator(dd => dd.IsSelected = false);

            decorator.IsSelected = true;            
            decoratorGroup.Children.Add(decorator);
        }

        internal static Transform ComputeMoveTransform(FrameworkElement element, FrameworkElement destination)
        {
            // The element is measured and arranged at unconstrained size first, so RenderSize and
            // the transform below reflect the current content; a null element is ignored by
            // EnsureArrangeInfinity.
            element.EnsureArrangeInfinity();
            var transform = (Transform) element.TransformToVisual(destination);
            // TransformToVisual returns a GeneralTransform that is cast to Transform; when the
            // cast yields null, the identity matrix is used.
            var revert    = transform == null ? Matrix.Identity : transform.Value;
            var size      = element.RenderSize;
            // The matrix is wrapped with half-size offsets: a point is shifted by +(w/2, h/2),
            // mapped, then shifted by -(w/2, h/2). For a pure translation the offsets cancel; for
            // a 100x50 element rotated 180 degrees, (0,0) goes to (50,25), then (-50,-25), then
            // (-100,-50).
            revert.TranslatePrepend(size.Width / 2, size.Height / 2);
            revert.Translate(-size.Width / 2, -size.Height / 2);
            return new MatrixTransform(revert);
        }

        /// <summary>
        /// Creates a new <see cref="Element"/> for the specified <see cref="BitmapSource"/>.
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="bitmapSource"/> is null.</exception>
        public static Element CreateElement(BitmapSource bitmapSource)
        {
            if (bitmapSource == null) throw new ArgumentNullException("bitmapSource");

            var child = new VirtualImage { BitmapCached = new BitmapCached(bitmapSource) };
            child.SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.HighQuality);
            // Overload resolution picks the private one-parameter CreateElement here, since it
            // needs no default argument, so this call is not recursive.
            return CreateElement(child);
        }

        /// <summary>
        /// Create a new element.
        /// </summary>
        /// <param name="child"></param>
        /// <param name="isSelection"></param>
        /// <returns></returns>
        public static Element CreateElement(FrameworkElement child, bool isSelection = false)
        {
            // Both branches call the private helpers; the call on this line also resolves to the
            // private one-parameter overload and not back to this method.
            if (!isSelection) return CreateElement(child);
            return CreateSelectionElement(child);
        }

        private static Element CreateElement(FrameworkElement child)
        {
            if (child == null) throw new ArgumentNullException("child");

            // The binding set obtained for the child is extended in place, and nothing from it is
            // passed to the Element built below. Only the first matching type test applies: Image,
            // then Shape, then OutlineText. Any other child gets no added bindings.
            PropertyBindingSet bindings = PropertyBinding.GetBindings(child);
            if (child is Image)
            {
                bindings.Add(CommonProperties.BitmapScalingModePropertyEntry, RenderOptions.BitmapScalingModeProperty);
            }
            else if (child is Shape)
            {
                bindings.Add(CommonProperties.FillPropertyEntry, Shape.FillProperty);
                bindings.Add(CommonProperties.StrokePropertyEntry, Shape.StrokeProperty);
                bindings.Add(CommonProperties.StrokeThicknessPropertyEntry, Shape.StrokeThicknessProperty);
            }
            else if (child is OutlineText)
            {
                bindings.Add(CommonProperties.FillPropertyEntry, OutlineText.FillProperty);
                bindings.Add(CommonProperties.StrokePropertyEntry, OutlineText.StrokeProperty);
                bindings.Add(TextProperties.TextStrokeThicknessPropertyEntry, OutlineText.StrokeThicknessProperty);
            }

            var element = new Element { Child = child };
            return element;
        }

        private static Element CreateSelectionElement(FrameworkElement child)
        {
            // Selection elements skip the binding setup and are flagged with IsSelectionElement
            // plus a fresh Selection.
            var selection = new Selection { };
            var element   = new Element { IsSelectionElement = true, Child = child, Selection = selection };

            return element;
        }

        /// <summary>
        /// Finds a common element in the hierarchy that is a common parent for all the specified items.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static ElementBase FindCommonElement(IEnumerable<ElementBase> items)
        {
            ElementBase commonAncestor = null;
            // The flag marks that the first item has been taken as the starting candidate; an
            // empty sequence therefore returns null and a single item returns that item.
            bool        first          = false;

            foreach (ElementBase element in items)
            {
                if (first)
                {
                    // Each further item narrows the candidate through its own FindCommonElement;
                    // once that yields null, the search stops and null is returned.
                    commonAncestor = element.FindCommonElement(commonAncestor);
                    if (commonAncestor == null) return null;
                }
                else
                {
                    commonAncestor = element;
                    first          = true;
                }
            }

            return commonAncestor;
        }

        internal static string GenerateName()
        {
            // Format "N" gives 32 hex digits with no hyphens, which may begin with a digit; the
            // prefix makes every generated name start with a letter.
            string name = "N" + Guid.NewGuid().ToString("N");
            return name;
        }

        internal static ElementGroup GetBringForwardGroup(ElementBase element, out int index)
        {
            if (element == null) throw new ArgumentNullException("element");

            // Finds the group and index to move an element one step toward lower indices. In the
            // parent, the target is index - 1. If that sibling is a group, the element goes to the
            // end of that group's children; otherwise the element takes the sibling's position. At
            // index 0 the method climbs one level, unless the parent is the RootElement. Because
            // first is then true, the next pass always returns, so it climbs at most once.
            // Example: parent [A, B, C], element B gives the parent and index 0, or A with index
            // A.Children.Count when A is a group.
            var elementGroup = element.LogicalParent as ElementGroup;
            var first        = false;
            while (elementGroup != null)
            {
                ElementCollection elementCollection = elementGroup.Children;
                index = elementCollection.IndexOf(element);
                if (index == -1) return null;

                // The out parameter is assigned on this path before every return inside the loop,
                // and after the loop otherwise.
                index -= 1;
                if (index >= 0 || first)
                {
                    if (index >= 0)
                    {
                        var childElementGroup = elementCollection[index] as ElementGroup;
                        if (childElementGroup != null)
                        {
                            elementGroup = childElementGroup;
                            index        = childElementGroup.Children.Count;
                        }
                        else if (first)
                        {
                            // After climbing, element is the former parent group; adding 1 back
                            // places the item at that group's own position, just ahead of it,
                            // instead of at the previous sibling's.
                            index += 1;
                        }
                    }
                    else
                    {
                        // Reached only after climbing from a group at index 0; the item goes to
                        // index 0 of the grandparent, before that group.
                        index += 1;
                    }

                    return elementGroup;
                }

                //This is to avoid progresive incrementation of Z order
                //Putting directly in the top level does nothing reasonable potentially.
                if (elementGroup is RootElement)
                {
                    return null;
                }

                // Climb one level: the former parent becomes the element whose position is looked
                // up in its own parent on the next pass.
                first = true;
                element = elementGroup;
                elementGroup = element.LogicalParent as ElementGroup;
            }

            index = -1;
            return null;
        }

        /// <summary>
        /// Gets the element that should be parent of the element to be inserted.
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="document"/> <see langword="null"/>.</exception>
        public static ElementBase GetEffectInsertElement(Document document)
        {
            if (document == null) throw new ArgumentNullException("document");

            // When SingleOrNothing yields an element from the selection, that element is the
            // target and the tree walk is skipped.
            ElementBase element = document.SelectedElements.SingleOrNothing();
            if (element != null) return element;

            element = document;
            while (true)
            {
                var group = element as ElementGroup;
                if (group == null) return element;

                ElementCollection children = group.Children;
                // Descends from the document through chains of groups that each have exactly one
                // child. A childless group gives null, a group with several children is returned,
                // and a non-group ends the walk and is returned.
                if (children.Count == 0) return null;
                if (children.Count > 1) return element;

                DecoratorBase    decorator  = element.Decorator;
                DecoratorGroup decoratorGroup = decorator as DecoratorGroup;
                // && binds tighter than ||, so the walk stops at an element with a non-group
                // decorator or a non-empty DecoratorGroup; an empty DecoratorGroup counts as no
                // decorator. Example: document with one group G, holding one undecorated element
                // E, returns E.
                if (decorator != null && decoratorGroup == null || decoratorGroup != null && decoratorGroup.Children.Count != 0) return element;
                element = children[0];
            }
        }

        /// <summary>
        /// Gets the element corresponding to the rendering visual.
        /// </summary>
        /// <param name="visual"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"><paramref name="visual"/> <see langword="null"/>.</exception>
        public static ElementBase GetElementFromVisual(FrameworkElement visual)
        {
            if (visual == null) throw new ArgumentNullException("visual");

            //find the parent element
            ElementBase.ElementPresenter presenter = visual as ElementBase.ElementPresenter ?? FrameworkElementHelper.FindVisualParent<ElementBase.ElementPresenter>(visual);
            // The visual itself is checked first because FindVisualParent starts from the parent;
            // null comes back when no ElementPresenter is the visual or above it.
            if (presenter == null) return null;

            return presenter.Element;
        }

        /// <summary>
        /// The element whose output the visual is; null for any other visual (an adorner, a part of a template).
        /// </summary>
        internal static ElementBase GetElementFromOutput(FrameworkElement visual)
        {
            var element = GetElementFromVisual(visual);
            // The comparison is by reference, so a visual nested inside the output, but not the
            // output itself, gives null.
            return element != null && element.Output == visual ? element : null;
        }

        /// <summary>
        /// Gets the hit test elements.
        /// </summary>
        /// <param name="elementGroup"></param>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static IEnumerable<HitTestGeometryResult> GetHitTestElements(ElementGroup elementGroup, Geometry geometry)
        {
            // This is an iterator, so these argument checks and all work run only when enumeration
            // begins, not at the call.
            if (elementGroup == null) throw new ArgumentNullException("elementGroup");
            if (geometry == null) throw new ArgumentNullException("geometry");

            FrameworkElement output = elementGroup.Output;
            ElementCollection children = elementGroup.Children;
            if (children != null && children.Count != 0 && !geometry.IsEmpty())
            {
                var stack = new Stack<ElementCollection>();
                stack.Push(children);
                // The per-item Transform assignment below changes the geometry, so a new copy is
                // used and the caller's geometry is left untouched; a geometry that already has a
                // transform is flattened rather than cloned.
                geometry = geometry.Transform == null ? geometry.Clone() : geometry.GetFlattenedPathGeometry();

                do
                {
                    children = stack.Pop();
                    for (Int32 i = 0; i < children.Count; i++)
                    {
                        ElementBase itemToExamine = children[i];
                        bool hasDecorator = itemToExamine.Decorator != null;

                        // Leaves, and any element carrying a decorator (groups included), are
                        // tested as one unit; undecorated groups are not tested themselves but
                        // have their children queued.
                        elementGroup = itemToExamine as ElementGroup;
                        if (hasDecorator || elementGroup == null)
                        {
                            var rectangle = new RectangleGeometry(new Rect(itemToExamine.Output.RenderSize));
                            // The transform maps the group's output space into the item's local
                            // space, where the item's bounds are the rectangle from (0,0) to its
                            // RenderSize.
                            geometry.Transform = (Transform) output.TransformToVisual(itemToExamine.Output);

                            // Empty means no overlap; any other detail yields a result whose
                            // geometry is the overlap, flattened and expressed in the item's local
                            // coordinates.
                            IntersectionDetail intersect = geometry.FillContainsWithDetail(rectangle);
                            if (intersect != IntersectionDetail.Empty)
                            {
                                PathGeometry intersectedGeometry = new CombinedGeometry(GeometryCombineMode.Intersect, geometry, rectangle).GetFlattenedPathGeometry();
                                yield return new HitTestGeometryResult(itemToExamine, intersectedGeometry, intersect);
                            }
                        }
                        else
                        {
                            ElementCollection itemToExamineChildren = elementGroup.Children;
                            if (itemToExamineChildren != null && itemToExamineChildren.Count != 0)
                            {
                                // Nested collections go on a stack, so a group's children are
                                // examined after the current collection is finished, last-pushed
                                // group first.
                                stack.Push(itemToExamineChildren);
                            }
                        }
                    }
                } while (stack.Count > 0);
            }
        }

        /// <summary>
        /// Gets the group where elemenst will be inserted.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ElementGroup GetInsertGroup(RootElement element)
        {
            if (element == null) throw new ArgumentNullException("element");
            // A group is returned only when the selection yields a single selected item that is an
            // ElementGroup; otherwise items go into the root itself.
            return element.SelectedElements.SingleOrNothing(e => e.IsSelected) as ElementGroup ?? element;
        }

        /// <summary>
        /// Gets the next decorator name.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="formatText"></param>
        /// <returns></returns>
        public static String GetNextDecoratorName(ElementBase element, String formatText)
        {
            if (element == null) throw new ArgumentNullException("element");
            
            var decorator = element.Decorator;
            if (decorator != null)
            {
                return GetNextName(decorator.ForEachChildDecorator, formatText);
            }
            
            // With no decorator, the format gets the character '1', which formats the same as the
            // number 1.
            return String.Format(formatText, '1');
        }

        /// <summary>
        /// Gets the next element name.
        /// </summary>
        /// <param name="rootElement"></param>
        /// <param name="formatText"></param>
        /// <returns></returns>
        public static String GetNextElementName(this RootElement rootElement, String formatText)
        {
            if (rootElement == null) throw new ArgumentNullException("rootElement");
            return GetNextName(rootElement.ForEachChildElement, formatText);
        }

        private static String GetNextName(Action<Action<DocumentItem>> action, String formatText)
        {
            // Names are compared ignoring case, so "Image 1" already blocks "image 1".
            var availableNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // action2 takes DependencyObject but is passed where Action<DocumentItem> is expected,
            // which works through delegate contravariance; empty display names are skipped.
            Action<DependencyObject> action2 = item =>
            {
                String displayName = DisplayInfo.GetDisplayName(item);
                if (!String.IsNullOrEmpty(displayName))
                {
                    availableNames.Add(displayName);
                }
            };

            action(action2);

            // Returns the first formatted number not in use: with "Image 1" and "Image 2" taken
            // and format "Image {0}", the result is "Image 3". Gaps are reused, so with only
            // "Image 2" taken the result is "Image 1".
            for (Int32 i = 1; i < int.MaxValue; i++)
            {
                String name = String.Format(formatText, i);
                if (!availableNames.Contains(name)) return name;
            }

            throw new InvalidOperationException();
        }

        internal static ElementGroup GetSendBackwardGroup(ElementBase element, out int index)
        {
            if (element == null) throw new ArgumentNullException("element");

            // Mirror of GetBringForwardGroup toward higher indices: the target is index + 1. A
            // following sibling that is a group receives the element at its index 0. Otherwise the
            // position after the element is returned. After one climb, the position after the
            // former parent group is returned, which may equal Count.
            var elementGroup = element.LogicalParent as ElementGroup;
            var first        = false;
            while (elementGroup != null)
            {
                ElementCollection elementCollection = elementGroup.Children;
                index = elementCollection.IndexOf(element);
                if (index == -1) return null;

                index = index + 1;
                if (index < elementCollection.Count || first)
                {
                    if (index < elementCollection.Count)
                    {
                        var childElementGroup = elementCollection[index] as ElementGroup;
                        if (childElementGroup != null)
                        {
                            elementGroup = childElementGroup;
                            // The element is placed at the start of the following group's
                            // children.
                            index        = 0;
                        }
                    }

                    return elementGroup;
                }

                //This is to avoid progresive incrementation of Z order
                //Putting directly in the top level does nothing reasonable potentially.
                if (elementGroup is RootElement)
                {
                    return null;
                }

                first = true;
                element = elementGroup;
                elementGroup = element.LogicalParent as ElementGroup;
            }

            index = -1;
            return null;
        }

        //Creates a group containing all elements of the root element
        internal static ElementGroup GroupDocument(Document document)
        {
            if (document == null) throw new ArgumentNullException("document");
            return GroupElements(document.Children, document);
        }

        internal static ElementGroup GroupElement(ElementBase element)
        {
            if (element == null) throw new ArgumentNullException("element");
            if (element is RootElement)
            {
                throw new InvalidOperationException("Cannot group a RootElement"); 
            }
            var elementGroup = new ElementGroup();

            // The cast throws if the parent is not an ElementGroup. A null parent leaves the new
            // group unattached, but the element is still moved into it.
            var parent = (ElementGroup) element.LogicalParent;
            if (parent != null)
            {
                //copy z position of the element moved into the group
                var elementIndex = parent.Children.IndexOf(element);
                // Inserting at the element's index pushes the element one place up; the element is
                // then moved into the group, leaving the group where the element was.
                parent.Children.Insert(elementIndex, elementGroup);
            }

            MoveElementToGroup(element, elementGroup, 0);

            return elementGroup;
        }

        internal static ElementGroup GroupElements(IEnumerable<ElementBase> elementsToMove, ElementGroup currentGroup)
        {
            if (elementsToMove == null) throw new ArgumentNullException("elementsToMove");
            if (currentGroup == null) throw new ArgumentNullException("currentGroup");

            // When the live Children collection is passed, it is copied before the new group is
            // inserted at index 0. Without the copy, the new group would be among the items moved
            // into itself.
            if (ReferenceEquals(currentGroup.Children, elementsToMove))
            {
                elementsToMove = elementsToMove.ToArray();
            }

            var elementGroup = new ElementGroup();
            currentGroup.Children.Insert(0, elementGroup);

            MoveElementsToGroup(elementsToMove, elementGroup, 0);

            return elementGroup;
        }

        /// <summary>
        /// Indicates whether the element passed as parameter is empty.
        /// </summary>
        /// <para>Empty is to be read as not useful at all. It means the element is either contains
        /// no child OR only contains empty groups.  </para>
        /// <param name="element">Element to test.</param>
        /// <returns>True if the element is empty, otherwise falses</returns>
        public static bool IsEmpty(RootElement element)
        {          
            bool found = false;
            // Groups are stepped into without being counted; the walk stops at the first Element,
            // so only a tree without any Element anywhere is empty, including one made only of
            // nested empty groups.
            element.ForEachChildElement(e =>
            {
                if (!(e is Element))
                    return TreeNavigationResult.ContinueWithChild;
                found = true;
                return TreeNavigationResult.Stop;
            });
            return !found;
        }
        internal static void MoveElementToGroup(ElementBase elementToMove, ElementGroup destinationGroup, int insertIndex)
        {
            MoveElementsToGroup(new[] {elementToMove}, destinationGroup, insertIndex);
        }

        internal static void MoveElementsToGroup(IEnumerable<ElementBase> elementsToMove, ElementGroup destinationGroup, int insertIndex)
        {
            if (destinationGroup == null) throw new ArgumentNullException("destinationGroup");
            // Items are moved in tree order from SortElementByZOrder and inserted at consecutive
            // positions, so their relative order is kept in the destination.
            ElementBase[] elements = SortElementByZOrder(elementsToMove).ToArray();
            ElementCollection elementCollection = destinationGroup.Children;
            for (int i = 0; i < elements.Length; i++)
            {
                ElementBase e = elements[i];
                // The new transform is taken while the item is still under its old parent, before
                // RemoveElement detaches it.
                e.RenderTransform = ComputeMoveTransform(e.Output, destinationGroup.Output);
                e.IsSelected      = false;

                //account for the case where element is moved in the same group 
                int j = elementCollection.IndexOf(e);
                // Removing an item that sits before the insert point shifts later positions down.
                // Example: destination [A, B, C, D], move A to index 3: j = 0, so insertIndex
                // becomes 2, and after removal [B, C, D] becomes [B, C, A, D], A landing just
                // before D as requested.
                if (j < insertIndex && j != -1)
                {
                    insertIndex--;
                }

                RemoveElement(e);
                // The post-increment makes the next item land right after this one.
                elementCollection.Insert(insertIndex++, e);
            }

            // Bounds are refreshed once after all moves rather than per item.
            destinationGroup.UpdateBounds();
        }

        internal static void Rasterize(IEnumerable<ElementBase> selectedElements, Designer designer)
        {
            /* The selected elements must have the same parent (or the grand parent of the first selected element
             * must be the same as the parent of the second selected elements as we should also consider decorators). The new rasterized element will be
             * added at the index of the element with the highest index. 
             */

            var rootElement = designer.RootElement;
            var list = new ReadOnlyCollection<ElementBase>(new List<ElementBase>(selectedElements));
            // All elements are taken to share the first element's parent; their geometries are
            // expressed in that parent's output space.
            ElementGroup parentGroup = (ElementGroup) list[0].LogicalParent;
            Geometry geometry = null;
            foreach (var imageElement in list)
            {
                var itemGeometry = imageElement.Geometry.Clone();
                itemGeometry.Transform = (Transform) imageElement.Output.TransformToVisual(parentGroup.Output);
                // The two-geometry CombinedGeometry constructor uses Union mode, so this builds
                // the union of all item outlines.
                geometry =
                    geometry == null ?
                        itemGeometry :
                        new CombinedGeometry(geometry, itemGeometry);
            }

            if (geometry == null || geometry.Bounds.IsEmpty)
                return;

            // The page rectangle is (0,0,Width,Height) in root space; it gets mapped into the
            // parent group's space, unless the parent is the root itself. The intersection then
            // clips the rasterized area to the page.
            Transform transform = ReferenceEquals(rootElement, parentGroup) ? null : (Transform) rootElement.Output.TransformToVisual(parentGroup.Output);
            /* 
             * As stated for a rootelement that parent is a virtualgroupcontrol. Now this virtualgroupcontrol does not know about it's
             * the geometry the hittest transform will result in nothing. However geometric hittests will work as a rootElement has
             * a set width, height. 
             */
            var rootElementGeometry = new RectangleGeometry(new Rect(0, 0, rootElement.Width, rootElement.Height)) { Transform = transform };
            geometry = new CombinedGeometry(GeometryCombineMode.Intersect, geometry,
                                                        rootElementGeometry);
            if (geometry.Bounds.IsEmpty)
                return;
            var children = parentGroup.Children;
            // Sorted by index in the parent, highest first; elements[0] is therefore the item with
            // the highest index.
            var sortedSelectedElements = from i in list
                                         select new { i, index = children.IndexOf(i) } into wr
                                         orderby wr.index descending
                                         select wr.i;
            Rect boundsToRasterize = geometry.Bounds;
            var elements = sortedSelectedElements.ToArray();
            var bitmap = BitmapSourceHelper.CreateRenderBitmap(boundsToRasterize.Width, boundsToRasterize.Height);
            // The previous flag is restored in finally, so the value outside this call survives
            // even when rendering throws.
            var prevRasterize = BitmapSourceHelper.IsRasterizing;
            BitmapSourceHelper.IsRasterizing = true;
            try
            {
                foreach (var elem in elements)
                {
                    Transform oldTransform = null;
                    // A non-zero bounds origin is undone by appending a translation of (-X, -Y) to
                    // each item's transform. The top-left of the clipped area then lands at pixel
                    // (0,0) of the bitmap.
                    if ((boundsToRasterize.X != 0) || (boundsToRasterize.Y != 0))
                    {
                        oldTransform = elem.RenderTransform;
                        Matrix matrix = oldTransform == null ? Matrix.Identity : oldTransform.Value;
                        matrix.Translate(-boundsToRasterize.X, -boundsToRasterize.Y);
                        elem.RenderTransform = new MatrixTransform(matrix);

                    }
                    elem.MakeIsRasterizing(true);
                    // Rendering into the same bitmap draws over what is already there, so with
                    // highest index first, lower-index items end up on top.
                    bitmap.Render(elem.Output);
                    elem.RenderTransform = oldTransform;
                    elem.MakeIsRasterizing(false);
                }
                bitmap.Freeze();

            }
            finally
            {
                BitmapSourceHelper.IsRasterizing = prevRasterize;
            }



            var virtualImageElem = designer.CreateElement(bitmap);
            virtualImageElem.DisplayName = GetNextElementName(rootElement, Properties.Resources.ImageDisplayName);
            virtualImageElem.IsSelected = true;

            // The translation puts the bitmap back at the clipped area's original top-left in the
            // parent's space.
            virtualImageElem.RenderTransform = new TranslateTransform(boundsToRasterize.X, boundsToRasterize.Y);

            /* The virtual image gets the position of the element with the highest index */
            children.Insert(children.IndexOf(elements[0]), virtualImageElem);
            /* 2- remove the selected items */
            foreach (var elem in list)
            {
                // The new image is inserted at the highest selected index before the originals are
                // removed. Example: [P, A, Q, B] with A and B selected becomes [P, A, Q, V, B],
                // then [P, Q, V].
                RemoveElement(elem);
            }

        }

        /// <summary>
        /// Removes the specified decorator.
        /// </summary>
        /// <param name="decorator"></param>
        /// <param name="deleteEmptyDecorators"></param>
        public static void RemoveDecorator(this DecoratorBase decorator, bool deleteEmptyDecorators = true)
        {
            // A null decorator is ignored.
            if (decorator == null) return;

            // Removes the decorator from its DecoratorGroup parent. If the parent is an element,
            // its Decorator is cleared. Any other parent ends the loop with no change.
            DocumentItem parent = decorator.LogicalParent;
            while (parent != null)
            {
                var collectionDecorator = parent as DecoratorGroup;
                if (collectionDecorator != null)
                {
                    collectionDecorator.Children.Remove(decorator);
                    // With deleteEmptyDecorators, a group left empty is not kept: the loop moves
                    // up. When that group sits directly on an element, the element's Decorator is
                    // set to null.
                    if (deleteEmptyDecorators && collectionDecorator.Children.Count == 0)
                    {
                        parent = parent.LogicalParent;
                        continue;
                    }

                    return;
                }

                var element = parent as ElementBase;
                if (element != null)
                {
                    element.Decorator = null;
                    return;
                }

                break;
            }
        }

        /// <summary>
        /// Removes the element.
        /// </summary>
        /// <param name="elementBase"></param>
        public static void RemoveElement(ElementBase elementBase)
        {
            // The cast throws if the parent is not an ElementGroup; an element without parent is
            // left as is.
            var group = (ElementGroup) elementBase.LogicalParent;
            if (group != null)
            {
                group.Children.Remove(elementBase);
            }
        }

        internal static void Rotate(Document document, double angle, bool addUndoSupport, bool resizePage, double scaleX = 1, double scaleY = 1)
        {
            // Only a quarter turn swaps page width and height; any other angle forces resizePage
            // off.
            if ((angle != 90) && (angle != -90))
            {
                resizePage = false;
            }

            FrameworkElement output = document.Output;
            // With undo, the changes are committed at the end. If an exception escapes before the
            // commit, the finally block cancels the transaction; without undo, the transaction
            // stays null and is never touched.
            UndoTransaction transaction = addUndoSupport ? document.UndoService.CreateUndo() : null;
            try
            {
                /* When flipping the image, we want to maintain the image in the same position as before. 
                 * This means maintaining the center of the image in the same spot in the page. */
                var size = output.RenderSize;
                // The page center is read from the output's RenderSize before Width and Height may
                // be swapped.
                var center = new Point(size.Width / 2, size.Height / 2);

                //update page (height and width)
                if (resizePage)
                {
                    document.Width  = size.Height;
                    document.Height = size.Width;
                }
                // When the page is resized, newSize is the new page center; without resize it
                // stays the current page center, and no extra translation is added anyway.
                var newSize   = new Point(document.Width / 2, document.Height / 2);
                var elements = document.Children;
                for (int i = elements.Count - 1; i > -1; i--)
                {
                    FrameworkElement element = elements[i].Output;

                    var newTransform = element.RenderTransform ?? Transform.Identity;
                    Size renderSize = element.RenderSize;
                    var elementCenter = new Point(renderSize.Width / 2, renderSize.Height / 2);

                    // Rotation (degrees) and scale both pivot at the page center minus the
                    // element's half size. Example: page 800x600, element 200x100 gives the pivot
                    // (300, 250).
                    var t = new RotateTransform(angle, center.X - elementCenter.X, center.Y - elementCenter.Y);
                    var s = new ScaleTransform(scaleX, scaleY, center.X - elementCenter.X, center.Y - elementCenter.Y);
                    var stack = new TransformGroup();
                    stack.Children.Add(newTransform);
                    stack.Children.Add(t);
                    stack.Children.Add(s);
                    if (resizePage)
                    {
                        // The shift moves content from the old center to the new one. Example: an
                        // 800x600 page turned to 600x800 moves everything by (-100, 100).
                        var i2 = new TranslateTransform(newSize.X - center.X, newSize.Y - center.Y);
                        stack.Children.Add(i2);
                    }
                    // Order in the group: existing transform, then rotation, then scale, then the
                    // optional shift; the group is frozen before assignment.
                    stack.Freeze();

                    element.RenderTransform = stack;
                }

                if (addUndoSupport)
                {
                    transaction.Commit();
                }
            }
            finally
            {
                if (addUndoSupport && !transaction.IsCommited)
                {
                    transaction.Cancel();
                }
            }
        }

        // How elements should be sorted when moved into a group
        struct ElementOrder
        {
            internal readonly ElementBase     Element;
            /// <summary>
            /// Indices of the element in its parent, then of that parent in its own parent, up to
            /// the topmost group; the last entry is the outermost level.
            /// </summary>
            internal readonly List<int> ZOrders;

            internal ElementOrder(ElementBase element, List<int> zOrders)
            {
                Element = element;
                ZOrders = zOrders;
            }
        }

        // Standard comparer for sorting list of ElementOrder
        sealed class ElementOrderComparer : IComparer<ElementOrder>
        {
            internal static readonly ElementOrderComparer Default = new ElementOrderComparer();

            public int Compare(ElementOrder x, ElementOrder y)
            {
                // Chains are compared from the outermost level inward over the shorter length; if
                // all match, the shorter chain comes first. Example: [2, 0] against [1] compares 0
                // with 1, so the first comes first. Group [0] against its child [1, 0] ties at 0,
                // so the group comes before its child.
                int compareCount = Math.Min(x.ZOrders.Count, y.ZOrders.Count);

                //Comparing element order of each indivual element.
                for (int i = 0; i < compareCount; i++)
                {
                    int zOrder      = x.ZOrders[x.ZOrders.Count - 1 - i];
                    int zOrderToTest = zOrder.CompareTo(y.ZOrders[y.ZOrders.Count - 1 - i]);
                    if (zOrderToTest != 0)
                        return zOrderToTest;
                }
                return x.ZOrders.Count.CompareTo(y.ZOrders.Count);
            }
        }

        // Sorts element order
        static IEnumerable<ElementBase> SortElementByZOrder(IEnumerable<ElementBase> elements)
        {
            // Each element's index chain is built before sorting; the sort gives document tree
            // order, ancestors before descendants.
            var elementOrders = new List<ElementOrder>();

            foreach (ElementBase element in elements)
            {
                var zOrders = new List<int>();

                //Adding all ZOrders in the sequence.
                var  parentGroup = element.LogicalParent as ElementGroup;
                var  currentChildElement = element;
                while (parentGroup != null)
                {
                    zOrders.Add(parentGroup.Children.IndexOf(currentChildElement));
                    currentChildElement = parentGroup;
                    parentGroup = parentGroup.LogicalParent as ElementGroup;
                }
                elementOrders.Add(new ElementOrder(element, zOrders));
            }

            // List.Sort is not stable, so elements with identical chains, such as duplicates, come
            // out in unspecified relative order.
            elementOrders.Sort(ElementOrderComparer.Default);

            // The sorted list is local, so later changes to the source collection do not change
            // which elements are yielded.
            return elementOrders.Select(item => item.Element);
        }

        internal static void UngroupElements(ElementGroup groupToUngroup)
        {
            ElementCollection childrenCollection = groupToUngroup.Children;
            // The children are copied into an array first, because moving them empties the group's
            // collection.
            ElementBase[] children = SortElementByZOrder(childrenCollection).ToArray();

            var parent = (ElementGroup) groupToUngroup.LogicalParent;
            // The cast throws if the group's parent is not an ElementGroup.
            int index  = parent.Children.IndexOf(groupToUngroup);

            // Children are inserted before the group, in order, and then the group is removed.
            // Example: [X, G, Y] with G = [a, b] becomes [X, a, b, G, Y], then [X, a, b, Y].
            MoveElementsToGroup(children, parent, index);

            RemoveElement(groupToUngroup);
        }
    }
}
