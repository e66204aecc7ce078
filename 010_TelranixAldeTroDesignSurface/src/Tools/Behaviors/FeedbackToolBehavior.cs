using System.Windows;
using System.Windows.Media;
using Telranix.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.Views;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Tools.Behaviors {
  /// <summary>
  /// Base class for ToolBehaviors providing a drawing context for feedback
  /// </summary>
  public class FeedbackToolBehavior : ToolBehavior {
    private DrawingContext _feedbackContext;

    public FeedbackToolBehavior(ToolBehaviorContext toolContext): base(toolContext) {
    }

    /// <summary>
    /// The context is kept so CloseFeedback can close it later. Pair each open with a close.
    /// </summary>
    protected DrawingContext OpenFeedback() {
      _feedbackContext = ActiveView.FeedbackAdorner.RenderOpen();
      return _feedbackContext;
    }

    protected void ClearFeedback() {
      // ActiveView is null when there is no view, or when the view is not a PrintView; the
      // adorner is null before a zone is loaded and once the view has dropped its zone.
      if (ActiveView != null && ActiveView.FeedbackAdorner != null) {
        ActiveView.FeedbackAdorner.Clear();
      }
    }

    protected void CloseFeedback() {
      if (_feedbackContext != null) {
        _feedbackContext.Close();
      }
    }

    /// <summary>
    /// Clear before detaching so no feedback stays drawn once the behavior is gone.
    /// </summary>
    protected override void OnDetach() {
      ClearFeedback();
      base.OnDetach();
    }

    /// <summary>
    /// Provides access to the view attached to the context
    /// </summary>
    public new PrintView ActiveView { get { return base.ActiveView as PrintView; } }

    public new PrintViewModel ActiveSceneViewModel { get { return base.ActiveSceneViewModel as PrintViewModel; } }

  }
}
