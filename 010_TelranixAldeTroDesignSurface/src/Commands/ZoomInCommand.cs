namespace Telranix.AldeTro.DesignSurface.Commands
{
  using System;
  using Telranix.DesignSurface.Commands;
  using Telranix.AldeTro.DesignSurface.ViewModels;
  using Telranix.AldeTro.DesignSurface.Views;
  using Telranix.DesignSurface;

  /// <summary>
  /// Forwards to the ZoomViewer ZoomIn command, targeting the view's artboard.
  /// </summary>
  public class ZoomInCommand : SceneViewCommand
  {
    /// <param name="view">The view.</param>
    public ZoomInCommand(PrintView view)
      : base(view)
    {
    }

    protected override void DisposeManagedResources()
    {
      base.DisposeManagedResources();
    }

    /// <summary>
    /// Handles the ZoomChanged event of the BaseSceneView control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    void BaseSceneView_ZoomChanged(object sender, EventArgs e)
    {
    }

    public override bool CanExecute(object parameter)
    {
      // SceneView must be a PrintView, or the cast throws.
      return Telranix.Controls.ZoomViewer.ZoomIn.CanExecute(null, (((PrintView)SceneView)).Artboard);
    }

    /// <param name="parameter">The parameter.</param>
    public override void Execute(object parameter)
    {
      Telranix.Controls.ZoomViewer.ZoomIn.Execute(null, (((PrintView)SceneView)).Artboard);
    }
  }
}
