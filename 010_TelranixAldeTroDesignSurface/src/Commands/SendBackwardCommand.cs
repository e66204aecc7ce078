/*
 * Moves each selected child one step toward the start of its parent's children by swapping it with
 * an unselected predecessor. It supplies the reorder step and undo text for the ArrangeCommand
 * transaction.
 */
using Telranix.DesignSurface;
using System.Collections.Generic;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class SendBackwardCommand : ArrangeCommand
    {
        public SendBackwardCommand(SceneViewModel vm)
            : base(vm)
        {
        }

        protected override void ArrangeElements(SceneEditTransaction transaction, SceneElement node, IList<SceneElement> selectedChildren)
        {
            SceneElementChildrenCollection nodeChildren = node.Children;
            // When every child is selected there is nothing to move past, so no undo units are
            // added.
            if (nodeChildren.Count != selectedChildren.Count)
            {
                for (int i = 0; i < selectedChildren.Count; i++)
                {
                    SceneElement selectedChild = selectedChildren[i];
                    int pos = nodeChildren.IndexOf(selectedChild);
                    // A child already first, or one that follows another selected child, stays
                    // put. For example, in A, B, C with C selected, C at index 2 is taken out and
                    // reinserted at index 1, giving A, C, B.
                    if ((pos > 0) && !selectedChildren.Contains(nodeChildren[pos - 1]))
                    {
                        // Ces deux éléments doivent être échangés lors du Send Backward
                        // Ordre de traitement : le dernier doit d'abord être supprimé
                        transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, node.DocumentNode, pos, selectedChild.DocumentNode, null));
                        transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, node.DocumentNode, pos - 1, null, selectedChild.DocumentNode));
                    }
                }
            }
        }

        protected override string UndoDescription
        {
            get
            {
                return StringTable.UndoUnit_SendBackward;
            }
        }
    }
}
