/*
 * Zooms the view out by handing both the query and the action to the ZoomViewer routed command,
 * aimed at the view's Artboard.
 */
namespace Telranix.AldeTro.DesignSurface.Commands
{
  using Telranix.DesignSurface.Commands;
  using Telranix.AldeTro.DesignSurface.Views;

  /// <summary>
  /// Forwards to the ZoomViewer ZoomOut command, targeting the view's artboard.
  /// </summary>
  public class ZoomOutCommand : SceneViewCommand
  {
    public ZoomOutCommand(PrintView view)
      : base(view)
    {
    }

    public override bool CanExecute(object parameter)
    {
      // The parameter is null, and the Artboard, which is a ZoomViewer, is the target the command
      // routes from.
      return Telranix.Controls.ZoomViewer.ZoomOut.CanExecute(null, ((PrintView)SceneView).Artboard);
    }

    public override void Execute(object parameter)
    {
      Telranix.Controls.ZoomViewer.ZoomOut.Execute(null, ((PrintView)SceneView).Artboard);
    }
  }
}
