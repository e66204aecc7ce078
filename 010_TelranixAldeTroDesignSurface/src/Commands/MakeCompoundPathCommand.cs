/*
 * Merges two or more selected paths, or elements convertible to paths, into one compound path
 * inside a single undoable edit transaction. It listens to element selection changes to re-raise
 * CanExecuteChanged and stops listening when disposed. Execute converts non-path elements first.
 * If the primary selection is already a path, it becomes the target, and the other paths go to
 * PathElementHelper.MakeCompoundPath.
 */
using System;
using System.Collections.Generic;

using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class MakeCompoundPathCommand : SceneCommand
    {
        public MakeCompoundPathCommand(SceneViewModel vm)
            : base(vm)
        {
            vm.ElementSelectionSet.Changed += ElementSelectionSet_Changed;
        }

        private void ElementSelectionSet_Changed(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            SceneViewModel.ElementSelectionSet.Changed -= ElementSelectionSet_Changed;
            base.DisposeManagedResources();
        }

        public override bool CanExecute(object parameter)
        {
            // At least two selected elements must be paths or convertible to paths; other selected
            // elements don't count, and Execute leaves them out.
            if (!base.CanExecute(parameter)) return false;

            int count = 0;
            foreach (var element in SceneViewModel.ElementSelectionSet.Selection)
            {
                if (element is PathElement || PathConversionHelper.CanConvert(element))
                {
                    count++;
                }
            }

            return (count >= 2);
        }

        public override void Execute(object parameter)
        {
            using (var textrans = SceneViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_MakeCompoundPath))
            {
                var selset = SceneViewModel.ElementSelectionSet;
                var selected = new List<Base2DElement>();
                var primary = selset.PrimarySelection;
                // The selection and primary element are copied before the selection is cleared,
                // since the loop works from this snapshot.
                var els = new List<SceneElement>(selset.Selection);

                selset.Clear();

                foreach (var el in els)
                {
                    if (el is PathElement)
                    {
                        selected.Add(el as PathElement);
                    }
                    else
                    {
                        if (PathConversionHelper.CanConvert(el))
                        {
                            // The old child index is captured before conversion so the undo unit
                            // can restore the original node at the same position.
                            var oldindex = el.ParentNode.Children.IndexOf(el);

                            var path = ConvertToPathCommand.ConvertToPath(el as Base2DElement);
                            textrans.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, SceneViewModel.ActiveSceneInsertionPoint.DocumentNode, oldindex, el.DocumentNode, path.DocumentNode));
                            selected.Add(path);
                        }
                    }
                }

                // If the primary selection was not already a path, the first collected path in
                // selection order becomes the target instead.
                var targetpath = primary as PathElement;
                if (targetpath == null)
                {
                    targetpath = (PathElement) selected[0];
                }
                // The target is removed so it isn't merged into itself; the remaining paths are
                // folded into it and recorded on the same transaction.
                selected.Remove(targetpath);

                PathElementHelper.MakeCompoundPath(targetpath, selected, textrans);

                selset.SetSelection(targetpath);

                // Commit is the last step, after the merged path has been selected.
                textrans.Commit();
            }
        }
    }
}
