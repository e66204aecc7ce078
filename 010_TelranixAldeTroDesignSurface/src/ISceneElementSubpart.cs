using System;
using System.Windows;
using Telranix.DesignSurface;
namespace Telranix.AldeTro.DesignSurface {
    /// <summary>
    /// Defines a common interrface for specific sceneElement subpart selection
    ///     -Selection handles
    ///     -Text characters
    /// </summary>
    public interface ISceneElementSubpart : IComparable {
        /// <summary>
        /// The sceneElement owner
        /// </summary>
        SceneElement SceneElement { get; }
    }
}
