/*
 * Moves each selected child one step up in its parent's z-order by swapping it with the sibling
 * above it. Each swap is recorded as undo units in the transaction the ArrangeCommand base
 * supplies.
 */
using System;
using System.Collections.Generic;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class BringForwardCommand : ArrangeCommand
    {
        public BringForwardCommand(SceneViewModel vm) : base(vm)
        {
        }

        protected override void ArrangeElements(SceneEditTransaction transaction, SceneElement node, IList<SceneElement> selectedChildren)
        {
            SceneElementChildrenCollection children = node.Children;
            // When every child is selected there is no unselected sibling to pass, so nothing is
            // recorded.
            if (children.Count != selectedChildren.Count)
            {
                int topIndex = children.Count - 1;
                for (int i = selectedChildren.Count - 1; i >= 0; i--)
                {
                    SceneElement element = selectedChildren[i];
                    int index = children.IndexOf(element);
                    // The element already at the top index stays where it is.
                    if (index < topIndex)
                    {
                        // A selected element whose next sibling is also selected does not move, so
                        // a block of selected elements keeps its relative order.
                        if (!selectedChildren.Contains(children[index + 1]))
                        {
                            // The swap is a removal at index followed by an insertion at index +
                            // 1. For example, with children A,B,C,D and B selected, removing at 1
                            // gives A,C,D and inserting at 2 gives A,C,B,D.
                            transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, node.DocumentNode, index,
                                                                                                            element.DocumentNode, null));
                            transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, node.DocumentNode, index + 1,
                                                                                                            null, element.DocumentNode));
                        }
                    }
                }
            }
        }

        protected override string UndoDescription
        {
            get { return StringTable.UndoUnit_BringForward; }
        }
    }
}
