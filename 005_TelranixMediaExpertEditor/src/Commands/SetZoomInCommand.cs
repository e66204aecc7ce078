/*
 * Zooms in one step: leaves scale-to-fit mode and takes the next larger scale from the artboard.
 */
namespace Telranix.MediaExpert.Editor.Commands
{
    /// <summary>
    /// Zoom in command
    /// </summary>
    public class SetZoomInCommand : EditorContextCommand
    {
		#region Behavior

        protected override void OnExecute(object parameter)
        {
			// Fit mode is turned off before the explicit scale factor is set.
			EditorContext.IsScaleToFit = false;
			EditorContext.ScaleFactor = EditorContext.Editor.Artboard.GetIncrementedScale(1);
        }
		#endregion Behavior
	}
}
