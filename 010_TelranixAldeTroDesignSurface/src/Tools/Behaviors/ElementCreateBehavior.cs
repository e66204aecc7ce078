using System;
using System.Windows;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors {
  /// <summary>
  /// Base for creation behaviors. EditingElement holds the element being worked on, and subclasses
  /// set it.
  /// </summary>
  public class ElementCreateBehavior : FeedbackToolBehavior {
    public ElementCreateBehavior(ToolBehaviorContext toolContext) : base(toolContext) {
    }

    protected Base2DElement EditingElement { get; set; }

    /// <summary>
    /// Adds a node of the type at the top of the current zone, through the open transaction.
    /// </summary>
    protected SceneElement InsertElement(Type nodeType) {
      SceneElement parent = ActiveSceneViewModel.ActiveSceneInsertionPoint;
      DocumentNode node = DocumentNodeFactory.CreateInstance(nodeType);
      EditTransaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(ActiveSceneViewModel, parent.DocumentNode, parent.Children.Count, null, node));
      return ActiveSceneViewModel.GetSceneElement(node);
    }
  }
}
