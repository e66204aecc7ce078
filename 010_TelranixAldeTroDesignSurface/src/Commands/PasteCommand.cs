/*
 * Pastes the nodes held by PasteHelper into the active insertion point as one undoable edit and
 * selects them. CanExecute requires the base check and available nodes; Execute clears the
 * selection, records one undo unit per node, then commits.
 */
using System.Collections.Generic;

using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.Documents.Undo;

namespace Telranix.AldeTro.DesignSurface.Commands
{
	public class PasteCommand : SceneCommand
	{
		public PasteCommand(SceneViewModel vm)
			: base(vm)
		{
		}

		public override bool CanExecute(object parameter)
		{
			if (! base.CanExecute(parameter))
				return false;
			return PasteHelper.HasNodes;
		}

		public override void Execute(object parameter)
		{
			using (SceneEditTransaction tx = SceneViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_Paste))
			{
				SceneElement lastSelection;

				SceneViewModel.ElementSelectionSet.Clear();

				List<SceneElement> newSelection = new List<SceneElement>();
				foreach (DocumentNode node in PasteHelper.GetNodes())
				{
					SceneElement newElement = SceneViewModel.GetSceneElement(node);
					newSelection.Add(newElement);
					// The index is the insertion point's current child count, so the node goes at
					// the end; with three children it lands at index 3.
					int newIndex = SceneViewModel.ActiveSceneInsertionPoint.Children.Count;
					tx.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, SceneViewModel.ActiveSceneInsertionPoint.DocumentNode, newIndex, null, newElement.DocumentNode));
				}

				// The last pasted element becomes the primary selection.
				lastSelection = newSelection[newSelection.Count - 1];
				SceneViewModel.ElementSelectionSet.SetSelection(newSelection, lastSelection);
				tx.Commit();
			}
		}
	}
}
