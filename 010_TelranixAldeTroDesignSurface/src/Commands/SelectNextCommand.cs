/*
 * Replaces the selection with the first unselected child that follows the selected ones in the
 * active insertion point, and wraps to the first child when there is none. The command subscribes
 * to SelectionChanged to re-raise CanExecuteChanged and removes that handler on disposal, in the
 * same way as the invert command.
 */
namespace Telranix.AldeTro.DesignSurface.Commands
{
  using System;
  using System.Collections.Generic;
  using Telranix.DesignSurface;
  using Telranix.DesignSurface.Commands;
  using Telranix.AldeTro.DesignSurface.ViewModels;

  public class SelectNextCommand : SceneCommand
  {
    /// <param name="vm">The view model.</param>
    public SelectNextCommand(SceneViewModel vm)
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

      // Requires at least one selectable child, so Children is non-empty whenever this returns
      // true.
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
      // State 0 scans for the first selected child; state 1 then takes the first later child that
      // is not selected. Example: children A, B, C, D with B and C selected give D.
      int state = 0;
      SceneElement nextSelection = null;

      foreach (SceneElement child in SceneViewModel.ActiveSceneInsertionPoint.Children)
      {
        if (state == 0)
        {
          if (selection.Contains(child))
          {
            state = 1;
          }
        }
        else if (state == 1)
        {
          if (!selection.Contains(child))
          {
            nextSelection = child;
            break;
          }
        }
      }

      // No candidate is found when none of the children is selected, or when every child after the
      // first selected one is also selected. The first child is then chosen, so with only D
      // selected in the example the selection wraps to A.
      if (nextSelection == null)
      {
        nextSelection = SceneViewModel.ActiveSceneInsertionPoint.Children[0];
      }

      // The result replaces the whole selection with this one element.
      SceneViewModel.ElementSelectionSet.SetSelection(nextSelection);
    }
  }
}
