/*
 * Spaces three or more selected elements evenly along one axis inside a single undoable edit. The
 * abstract DistributeCommand checks the selection count, copies the selection, opens a transaction
 * named by the subclass's UndoDescription, passes the list to the subclass's DistributeElements,
 * commits, and then asks the view model to refresh its selection. DistributeRightCommand evens out
 * the right edges by changing TranslateX, and DistributeBottomCommand does the same for bottom
 * edges through TranslateY. Each subclass sorts with its own nested comparer, so the two outermost
 * elements define the span.
 */
namespace Telranix.AldeTro.DesignSurface.Commands
{
  using System.Collections.Generic;
  using Telranix.DesignSurface.Commands;
  using Telranix.AldeTro.DesignSurface.ViewModels;
  using System;
  using Telranix.AldeTro.DesignSurface;

  public abstract class DistributeCommand : SceneCommand
  {
    /// <param name="vm">The view model.</param>
    public DistributeCommand(Telranix.DesignSurface.SceneViewModel vm)
      : base(vm)
    {
    }

    /// <summary>
    /// Has an event-handler signature so it can be attached to a selection event; it only re-raises
    /// CanExecuteChanged so the enabled state follows the selection count.
    /// </summary>
    public void OnSelectionChanged(object sender, EventArgs e)
    {
      OnCanExecuteChanged();
    }

    /// <param name="parameter">The parameter.</param>
    public override bool CanExecute(object parameter)
    {
      if (!base.CanExecute(parameter))
      {
        return false;
      }

      // Three is the minimum because the first and last elements stay where they are and only the
      // ones between them move; with two elements there is nothing to distribute.
      return SceneViewModel.ElementSelectionSet.Count >= 3;
    }

    /// <param name="parameter">The parameter.</param>
    public sealed override void Execute(object parameter)
    {
      using (Telranix.DesignSurface.SceneEditTransaction transaction = SceneViewModel.Document.CreateEditTransaction(UndoDescription))
      {
        // Copying the selection gives the subclass a list it may reorder; the sort in
        // DistributeElements changes this copy, not the selection set.
        List<Telranix.DesignSurface.SceneElement> selectedChildren = new List<Telranix.DesignSurface.SceneElement>(SceneViewModel.ElementSelectionSet.Selection);

        DistributeElements(transaction, selectedChildren);

        transaction.Commit();
      }
      (SceneViewModel as PrintViewModel).RefreshSelection();
    }

    /// <summary>
    /// Receives the selection copy and must record its moves as undo units on the given
    /// transaction, which Execute commits afterwards.
    /// </summary>
    protected abstract void DistributeElements(Telranix.DesignSurface.SceneEditTransaction transaction, List<Telranix.DesignSurface.SceneElement> selectedChildren);

    protected abstract string UndoDescription
    {
      get;
    }
  }

  public class DistributeRightCommand : DistributeCommand
  {
    /// <param name="vm">The view model.</param>
    public DistributeRightCommand(Telranix.DesignSurface.SceneViewModel vm)
      : base(vm)
    {
    }

    protected override string UndoDescription
    {
      get
      {
        return StringTable.UndoUnit_DistributeRight;
      }
    }

    protected override void DistributeElements(Telranix.DesignSurface.SceneEditTransaction transaction, List<Telranix.DesignSurface.SceneElement> selectedChildren)
    {
      selectedChildren.Sort(new ElementComparer());
      // After sorting by right edge, the first and last elements fix the span and are never moved.
      // Example: right edges 10, 25, 30, 70 give a span from 10 to 70.
      double leftPosition = ((Base2DElement)selectedChildren[0]).GetBoundsInParent().Right;
      double rightPosition = ((Base2DElement)selectedChildren[selectedChildren.Count - 1]).GetBoundsInParent().Right;
      // Only interior indexes are visited, so the loop body runs Count - 2 times.
      for (int index = 1; index < selectedChildren.Count - 1; index++)
      {
        Base2DElement child = selectedChildren[index] as Base2DElement;
        System.Windows.Rect bounds = child.GetBoundsInParent();

        // The target right edge for this slot, with the span split into Count - 1 equal gaps. With
        // the edges above the step is 60 / 3 = 20, so index 1 targets 30 and index 2 targets 50.
        double position = leftPosition + (rightPosition - leftPosition) / (selectedChildren.Count - 1) * index;
        // The shift that puts the right edge on its target: 30 - 25 = 5 for index 1 and 50 - 30 =
        // 20 for index 2. It is added to the current TranslateX and passed through RoundLength.
        double xDifference = position - bounds.Right;
        double value = Telranix.Core.RoundingHelper.RoundLength(child.TranslateX + xDifference);
        // The move is recorded as an undo unit that holds the old and new TranslateX, keyed by
        // property name on the element's document node.
        transaction.AddUndoUnit(new Telranix.DesignSurface.PropertyDictionaryChangeUndoUnit(SceneViewModel, child.DocumentNode, "TranslateX", child.TranslateX, value));
      }
    }

    /// <summary>
    /// Orders elements by the right edge of their bounds in the parent; both arguments must be
    /// Base2DElement, or the casts throw InvalidCastException.
    /// </summary>
    public class ElementComparer : IComparer<Telranix.DesignSurface.SceneElement>
    {
      public int Compare(Telranix.DesignSurface.SceneElement x, Telranix.DesignSurface.SceneElement y)
      {
        Base2DElement firstElement = (Base2DElement)x;
        Base2DElement secondElement = (Base2DElement)y;

        System.Windows.Rect firstBounds = firstElement.GetBoundsInParent();
        System.Windows.Rect secondBounds = secondElement.GetBoundsInParent();

        return firstBounds.Right.CompareTo(secondBounds.Right);
      }
    }
  }

  public class DistributeBottomCommand : DistributeCommand
  {
    /// <param name="vm">The view model.</param>
    public DistributeBottomCommand(Telranix.DesignSurface.SceneViewModel vm)
      : base(vm)
    {
    }

    protected override string UndoDescription
    {
      get
      {
        return StringTable.UndoUnit_DistributeBottom;
      }
    }

    protected override void DistributeElements(Telranix.DesignSurface.SceneEditTransaction transaction, List<Telranix.DesignSurface.SceneElement> selectedChildren)
    {
      selectedChildren.Sort(new ElementComparer());
      // Same scheme as the right-edge version, applied vertically: the lowest and highest bottom
      // edges after sorting fix the span, and those two elements stay in place.
      double topPosition = ((Base2DElement)selectedChildren[0]).GetBoundsInParent().Bottom;
      double bottomPosition = ((Base2DElement)selectedChildren[selectedChildren.Count - 1]).GetBoundsInParent().Bottom;
      for (int index = 1; index < selectedChildren.Count - 1; index++)
      {
        Base2DElement child = selectedChildren[index] as Base2DElement;
        System.Windows.Rect bounds = child.GetBoundsInParent();

        // Example: bottoms 0, 40, 50, 90 give a step of 30, so index 1 moves from 40 to 30
        // (TranslateY - 10) and index 2 moves from 50 to 60 (TranslateY + 10).
        double position = topPosition + (bottomPosition - topPosition) / (selectedChildren.Count - 1) * index;
        double yDifference = position - bounds.Bottom;
        double value = Telranix.Core.RoundingHelper.RoundLength(child.TranslateY + yDifference);
        transaction.AddUndoUnit(new Telranix.DesignSurface.PropertyDictionaryChangeUndoUnit(SceneViewModel, child.DocumentNode, "TranslateY", child.TranslateY, value));
      }
    }

    /// <summary>
    /// Orders elements by the bottom edge of their bounds in the parent; both arguments must be
    /// Base2DElement.
    /// </summary>
    public class ElementComparer : IComparer<Telranix.DesignSurface.SceneElement>
    {
      public int Compare(Telranix.DesignSurface.SceneElement x, Telranix.DesignSurface.SceneElement y)
      {
        Base2DElement firstElement = (Base2DElement)x;
        Base2DElement secondElement = (Base2DElement)y;

        System.Windows.Rect firstBounds = firstElement.GetBoundsInParent();
        System.Windows.Rect secondBounds = secondElement.GetBoundsInParent();

        return firstBounds.Bottom.CompareTo(secondBounds.Bottom);
      }
    }
  }
}
