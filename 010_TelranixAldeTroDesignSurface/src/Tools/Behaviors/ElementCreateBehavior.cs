using System.Windows;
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
  }
}
