/*
 * Moves the selection to the child of the active insertion point just before the current
 * selection, wrapping round to the last child. CanExecute is refreshed on every selection change.
 * It requires an insertion point with at least one selectable child, which is what lets Execute
 * read the first entry of the reversed list.
 */
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using System.Collections.Generic;
using System.Linq;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class SelectPreviousCommand : SceneCommand
    {
        public SelectPreviousCommand(SceneViewModel vm)
            : base(vm)
        {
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

            if (SceneViewModel.ActiveSceneInsertionPoint != null)
            {
                foreach (SceneElement element in SceneViewModel.ActiveSceneInsertionPoint.Children)
                {
                    if (element.IsSelectable)
                        return true;
                }
            }

            return false;
        }

        public override void Execute(object parameter)
        {
            List<SceneElement> selected = new List<SceneElement>(SceneViewModel.ElementSelectionSet.Selection);
            // State 0 means no selected child has been met yet in reversed order. State 1 means
            // one has, and the next unselected child is the result.
            int state = 0;
            SceneElement result = null;
            List<SceneElement> list = new List<SceneElement>(SceneViewModel.ActiveSceneInsertionPoint.Children);
            // Reversed so the scan visits children from last to first. For example, children A, B,
            // C, D with C selected are scanned D, C, B, and B is picked. With B and C selected,
            // the scan skips both and picks A.
            list.Reverse();
            foreach (SceneElement element in list)
            {
                if (state == 0)
                {
                    if (selected.Contains(element))
                        state = 1;
                }
                else if (state == 1)
                {
                    if (!selected.Contains(element))
                    {
                        result = element;
                        break;
                    }
                }
            }

            // There is no result when the selection holds the first child or nothing at all.
            // list[0] is then the last child, so selecting A in A, B, C, D yields D.
            if (result == null)
                result = list[0];

            SceneViewModel.ElementSelectionSet.SetSelection(result);
        }
    }
}
