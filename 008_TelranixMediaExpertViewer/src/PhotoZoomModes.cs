namespace Telranix.MediaExpert.Viewer
{
    /// <summary>How the viewer fits a photo: not chosen yet, actual size, fitted, or the user's zoom.</summary>
    public enum PhotoZoomModes
    {
        None,
        Original,
        Uniform,
        Custom
    }
}
