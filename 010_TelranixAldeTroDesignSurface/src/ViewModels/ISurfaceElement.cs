namespace Telranix.AldeTro.DesignSurface.ViewModels {

    /// <summary>
    /// Helper interface for elements exposing a surface size.
    /// </summary>
    public interface ISurfaceElement {

        /// <summary>
        /// Only getters are exposed, so callers cannot resize an element through this interface.
        /// </summary>
        double Width { get; }

        double Height { get; }
    }
}
