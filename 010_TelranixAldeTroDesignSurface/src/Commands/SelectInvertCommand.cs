/*
 * Replaces the selection with every selectable child of the active insertion point that is not
 * currently selected. The command subscribes to the view model's SelectionChanged in its
 * constructor to re-raise CanExecuteChanged, and it unsubscribes in DisposeManagedResources.
 */
namespace Telranix.AldeTro.DesignSurface.Commands
{
  using System;
  using System.Collections.Generic;
  using Telranix.DesignSurface;
  using Telranix.DesignSurface.Commands;
  using Telranix.AldeTro.DesignSurface.ViewModels;

  public class SelectInvertCommand : SceneCommand
  {
    /// <param name="vm">The view model.</param>
    public SelectInvertCommand(SceneViewModel vm)
      : base(vm)
    {
      vm.SelectionChanged += new EventHandler(ElementSelectionSet_Changed);
    }

    /// <summary>
    /// Handles the Changed event of the ElementSelectionSet control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    void ElementSelectionSet_Changed(object sender, EventArgs e)
    {
      OnCanExecuteChanged();
    }

    protected override void DisposeManagedResources()
    {
      // Removing a newly created delegate works because delegates compare equal by target and
      // method.
      SceneViewModel.SelectionChanged -= new EventHandler(ElementSelectionSet_Changed);

      base.DisposeManagedResources();
    }

    /// <param name="parameter">The parameter.</param>
    public override bool CanExecute(object parameter)
    {
      if (!base.CanExecute(parameter))
      {
        return false;
      }

      // Enabled only when an insertion point exists and at least one of its children is
      // selectable; the current selection does not matter.
      if (SceneViewModel.ActiveSceneInsertionPoint != null)
      {
        foreach (SceneElement child in SceneViewModel.ActiveSceneInsertionPoint.Children)
        {
          if (child.IsSelectable) return true;
        }
      }

      return false;
    }

    /// <param name="parameter">The parameter.</param>
    public override void Execute(object parameter)
    {
      List<SceneElement> selection = new List<SceneElement>(SceneViewModel.ElementSelectionSet.Selection);
      List<SceneElement> invertedSelection = new List<SceneElement>();

      foreach (SceneElement child in SceneViewModel.ActiveSceneInsertionPoint.Children)
      {
        // Selected items that are not direct children of the insertion point are left out.
        // Example: selectable children A, B, C with B selected produce A and C; with nothing
        // selected all three are chosen, and with all three selected the result is empty.
        if (child.IsSelectable && !selection.Contains(child)) invertedSelection.Add(child);
      }

      SceneViewModel.ElementSelectionSet.SetSelection(invertedSelection, null);
    }
  }
}
