/*
 * Base for commands that reorder the selected elements within their parent as one undoable edit.
 * Subclasses supply ArrangeElements and UndoDescription, and the sealed Execute wraps them in a
 * transaction. Selection changes make the command re-evaluate whether it can run.
 */
using Telranix.Documents;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using System.Collections.Generic;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public abstract class ArrangeCommand : SceneCommand
    {
        protected abstract void ArrangeElements(SceneEditTransaction transaction, SceneElement node, IList<SceneElement> selectedChildren);

        public ArrangeCommand(SceneViewModel vm)
            : base(vm)
        {
            // Subscribed here and removed in DisposeManagedResources, so the command keeps
            // receiving selection events until it is disposed.
            vm.SelectionChanged += ElementSelectionSet_Changed;
        }

        private void ElementSelectionSet_Changed(object sender, System.EventArgs e)
        {
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            SceneViewModel.SelectionChanged -= ElementSelectionSet_Changed;
            base.DisposeManagedResources();
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            // Runs only when something is selected and the primary selection's parent has more
            // children than the selection count. For example, 3 children with 3 selected gives
            // false, since nothing unselected is left to move past.
            if (SceneViewModel.ElementSelectionSet.Count > 0)
            {
                SceneElement parentNode = SceneViewModel.ElementSelectionSet.PrimarySelection.ParentNode;
                if (parentNode.Children.Count > SceneViewModel.ElementSelectionSet.Count)
                    return true;
            }
            return false;
        }

        public sealed override void Execute(object parameter)
        {
            using (SceneEditTransaction transaction = SceneViewModel.Document.CreateEditTransaction(UndoDescription))
            {
                // Copied so the list stays intact through the Clear below and can be passed both
                // to ArrangeElements and back to SetSelection.
                List<SceneElement> selectedChildren = new List<SceneElement>(SceneViewModel.ElementSelectionSet.Selection);
                SceneElement selectedChild = SceneViewModel.ElementSelectionSet.PrimarySelection;

                // The selection is empty while the children are moved, then restored afterwards
                // with the same primary element.
                SceneViewModel.ElementSelectionSet.Clear();

                ArrangeElements(transaction, selectedChild.ParentNode, selectedChildren);

                SceneViewModel.ElementSelectionSet.SetSelection(selectedChildren, selectedChild);

                transaction.Commit();
            }
        }

        protected abstract string UndoDescription
        {
            get;
        }
    }
}
