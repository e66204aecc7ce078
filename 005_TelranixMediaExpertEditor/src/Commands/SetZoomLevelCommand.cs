/*
 * Sets the zoom from a percentage string, so a parameter of "150" gives a scale factor of 1.5 and
 * turns scale-to-fit off.
 */
using System;
using Telranix.MediaExpert.Editor.Properties;

namespace Telranix.MediaExpert.Editor.Commands
{
    /// <summary>
    /// Set zoom level
    /// </summary>
    public class SetZoomLevelCommand : EditorContextCommand
    {
		#region Behavior

        /// <summary>
        /// Apply SetZoomLevel
        /// </summary>
        protected override void OnExecute(object parameter)
        {
            double val;
            // A null or unparsable string throws InvalidOperationException; a non-string parameter
            // fails at the cast with InvalidCastException.
            if (!double.TryParse((string)parameter, out val))
                throw new InvalidOperationException(Resources.InvalidOperation_ParameterInvalidType);

            // Zero or negative percentages are ignored and the zoom stays as it was.
            if (val <= 0)
                return;

			EditorContext.IsScaleToFit = false;
			// Converts a percentage to a factor, for example 50 becomes 0.5.
			EditorContext.ScaleFactor = val / 100D;
        }

		#endregion Behavior
	}
}
