using System.Windows.Media.Animation;

namespace Telranix.AldeTro.DesignSurface.ViewModels {

    /// <summary>
    /// Helper interface for elements driven by a storyboard.
    /// </summary>
    public interface IAnimatedElement {

        /// <summary>
        /// The storyboard animating the element.
        /// </summary>
        Storyboard Storyboard { get; }

        /// <summary>
        /// The element's local time.
        /// </summary>
        long LocalTime { get; }
    }
}
