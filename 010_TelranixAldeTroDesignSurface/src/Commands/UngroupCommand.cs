using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    /// <summary>
    /// Ungroups every selected group into the active insertion point inside one edit transaction,
    /// so a single undo puts the groups and their children back.
    /// </summary>
    public class UngroupCommand : SceneCommand
    {
        // CONSTRUCTOR -----------------------------------------------------------------------------

        public UngroupCommand(SceneViewModel vm) : base(vm)
        {
        }



        // OBSERVERS -------------------------------------------------------------------------------

        public override bool CanExecute(object parameter)
        {
            // Base conditions come first; the command is offered only when at least one selected
            // element is a group.
            if (!base.CanExecute(parameter))
                return false;

            // Select groups
            foreach (var sel in SceneViewModel.ElementSelectionSet.Selection)
            {
                if (sel is GroupElement)
                    return true;
            }

            // A selection with no group leaves nothing to ungroup.
            return false;
        }



        // ACTIONS --------------------------------------------------------------------------------

        public sealed override void Execute(object parameter)
        {
            // Collect list
            List<SceneElement> list = new List<SceneElement>(SceneViewModel.ElementSelectionSet.Selection);

            // Add new selection to this list
            List<SceneElement> newSelection = new List<SceneElement>();

            // Collect children
            using (SceneEditTransaction tran = SceneViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_Group))
            {
                // Iterates a copy of the selection, because the selection set is replaced once all
                // groups are handled.
                foreach (SceneElement sel in list)
                {
                    // Is the document node a group?
                    GroupElement g = sel as GroupElement;
                    // Selected elements that are not groups stay where they are and drop out of
                    // the new selection.
                    if (g != null)
                    {
                        // Where will the children go?
                        int parent = SceneViewModel.ActiveSceneInsertionPoint.Children.IndexOf(sel);

                        // Move each child out of the group
                        List<SceneElement> children = new List<SceneElement>(g.Children);
                        // Each child goes to the group's index plus its own index in the group.
                        // For example, a group at 2 with a child at 1 sends that child to 3, which
                        // keeps the children's order. The copy keeps this loop independent of
                        // g.Children while units touching it are added.
                        foreach (var child in children)
                        {
                            // Remove child from group
                            int n = g.Children.IndexOf(child);

                            // Add undo unit for removing
                            tran.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, g.DocumentNode, n, child.DocumentNode, null));

                            // Add undo unit for inserting
                            tran.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, SceneViewModel.ActiveSceneInsertionPoint.DocumentNode, parent + children.IndexOf(child), null, child.DocumentNode));

                            // Add to new selection
                            newSelection.Add(child);
                        }

                        // Remove the group
                        int pos = SceneViewModel.ActiveSceneInsertionPoint.Children.IndexOf(g);

                        // Add undo unit for removing
                        tran.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, SceneViewModel.ActiveSceneInsertionPoint.DocumentNode, pos, g.DocumentNode, null));
                    }
                }

                // Set selection to new
                SceneViewModel.ElementSelectionSet.SetSelection(newSelection, newSelection[0]);

                // Commit the transaction
                tran.Commit();
            }
        }
    }
}
