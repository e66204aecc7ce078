namespace Telranix.AldeTro.DesignSurface.ViewModels {

    /// <summary>
    /// Helper interface for elements providing a tracker helper.
    /// </summary>
    public interface ITrackerHelper {

        /// <summary>
        /// Only a getter is exposed, so callers read the helper but never replace it here.
        /// </summary>
        TrackerHelper TrackerHelper { get; }
    }
}
