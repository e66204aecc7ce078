/*
 * Zooms out one step: leaves scale-to-fit mode and takes the next smaller scale from the artboard.
 */
namespace Telranix.MediaExpert.Editor.Commands
{
    /// <summary>
    /// Zoom out command
    /// </summary>
    public class SetZoomOutCommand : EditorContextCommand
    {
		#region Behavior

        protected override void OnExecute(object parameter)
        {
			// Fit mode is turned off before the explicit scale factor is set.
			EditorContext.IsScaleToFit = false;
			EditorContext.ScaleFactor = EditorContext.Editor.Artboard.GetIncrementedScale(-1);
        }
		#endregion Behavior
	}
}
