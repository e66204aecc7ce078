/*
 * Wraps the selected elements in a new group element added at the end of the active insertion
 * point, as one undoable edit. The group is sized and placed to the union of the selected
 * elements' bounds. Each element is moved into the group, with its translation made relative to
 * the group's top-left corner. The group becomes the selection before the transaction commits.
 */
namespace Telranix.AldeTro.DesignSurface.Commands
{
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using Telranix.DesignSurface;
  using Telranix.DesignSurface.Commands;
  using Telranix.AldeTro.DesignSurface.Models;
  using Telranix.AldeTro.DesignSurface.ViewModels;

  public class GroupCommand : SceneCommand
  {
    /// <param name="vm">The view model.</param>
    public GroupCommand(SceneViewModel vm)
      : base(vm)
    {
    }

    /// <param name="parameter">The parameter.</param>
    public override bool CanExecute(object parameter)
    {
      if (!base.CanExecute(parameter))
      {
        return false;
      }

      return SceneViewModel.ElementSelectionSet.Count > 0;
    }

    /// <param name="parameter">The parameter.</param>
    public sealed override void Execute(object parameter)
    {
      // The selection is copied first because the edit moves these elements into the group and
      // later replaces the selection with the group.
      List<SceneElement> selectedElements = new List<SceneElement>(SceneViewModel.ElementSelectionSet.Selection);

      using (SceneEditTransaction transaction = SceneViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_Group))
      {
        GroupDocumentNode node = DocumentNodeFactory.CreateInstance(typeof(GroupDocumentNode)) as GroupDocumentNode;
        GroupElement group = SceneViewModel.GetSceneElement(node) as GroupElement;

        // Using the current child count as the index appends the group after all existing children
        // of the insertion point.
        int index = SceneViewModel.ActiveSceneInsertionPoint.Children.Count;

        transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, SceneViewModel.ActiveSceneInsertionPoint.DocumentNode, index, null, group.DocumentNode));

        // Compute boundaries.
        Rect bounds = Rect.Empty;

        // Starting from Rect.Empty, each Union grows the box to cover the next element. Example:
        // bounds (10,20,30x40) and (50,10,20x20) give X 10, Y 10, width 60, height 50. Every
        // selected element must be a Base2DElement, because the foreach cast throws otherwise.
        foreach (Base2DElement element in selectedElements)
        {
          Rect newBounds = element.GetBoundsInParent();
          bounds.Union(newBounds);
        }

        group.Width = bounds.Width;
        group.Height = bounds.Height;
        // The group's translation is the union's top-left corner, so in the example above the
        // group sits at (10,10).
        group.TranslateX = bounds.X;
        group.TranslateY = bounds.Y;

        foreach (Base2DElement element in selectedElements)
        {
          // The index is looked up for each element just before its removal unit is recorded,
          // rather than once for all elements.
          int selecteElementIndex = SceneViewModel.ActiveSceneInsertionPoint.Children.IndexOf(element);

          // Subtracting the union's corner makes the translation relative to the group; in the
          // example, a TranslateX of 50 becomes 40.
          transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(SceneViewModel, element.DocumentNode, "TranslateX", element.TranslateX, element.TranslateX - bounds.X));
          transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(SceneViewModel, element.DocumentNode, "TranslateY", element.TranslateY, element.TranslateY - bounds.Y));
          // Each element is removed from the insertion point at its index and then appended to the
          // group's children, so the group keeps the order of the copied selection.
          transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, SceneViewModel.ActiveSceneInsertionPoint.DocumentNode, selecteElementIndex, element.DocumentNode, null));
          transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, group.DocumentNode, group.Children.Count, null, element.DocumentNode));
        }

        SceneViewModel.ElementSelectionSet.SetSelection(group);

        transaction.Commit();
      }
    }
  }
}
