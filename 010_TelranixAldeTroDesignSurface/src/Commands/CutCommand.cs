/*
 * Cut puts the selected elements on the clipboard through CopyCommand and records each one's
 * removal from its parent as an undo unit, all in one transaction. The command listens to the view
 * model's SelectionChanged to refresh its enabled state and stops listening on dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.Documents.Undo;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class CutCommand : SceneCommand
    {
        #region Constructor

        public CutCommand(SceneViewModel vm)
            : base(vm)
        {
            vm.SelectionChanged += ElementSelectionSet_Changed;
        }

        private void ElementSelectionSet_Changed(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            SceneViewModel.SelectionChanged -= ElementSelectionSet_Changed;
            base.DisposeManagedResources();
        }

        #endregion

        #region Overrides of SceneCommand

        /// <summary>
        /// Enabled only when the base allows it and at least one element is selected.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }
            return !SceneViewModel.ElementSelectionSet.IsEmpty;
        }

        public override void Execute(object parameter)
        {
            using (SceneEditTransaction transaction = SceneViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_Cut))
            {
                // The selection is copied into a list before it is cleared, since the copy and the
                // undo loop below still need the elements.
                List<Telranix.DesignSurface.SceneElement> selectedChildren = new List<Telranix.DesignSurface.SceneElement>(SceneViewModel.ElementSelectionSet.Selection);
                SceneViewModel.ElementSelectionSet.Clear();

                // Sorting by reverse order before cutting in order to be able 
                // to directly add undo units
                selectedChildren.Reverse();
                SceneViewModel.ElementSelectionSet.Clear();
                CutElements(SceneViewModel, selectedChildren);

                // Adding undo units
                foreach (Telranix.DesignSurface.SceneElement element in selectedChildren)
                {
                    // Each unit takes the element out of its parent at the index it has when the
                    // unit is created, with null as the replacement.
                    transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, element.ParentNode.DocumentNode, element.ParentNode.Children.IndexOf(element), element.DocumentNode, null));
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Only copies; removing the elements is done by the undo units that Execute adds
        /// afterwards.
        /// </summary>
        public static void CutElements(SceneViewModel viewModel, List<Telranix.DesignSurface.SceneElement> elements)
        {
            // Copying elements first..
            CopyCommand.CopyElements(viewModel, elements);
        }
        #endregion
    }
}
