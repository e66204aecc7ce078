namespace Telranix.MediaExpert.Editor.Tools
{
    /// <summary>
    /// Specifies initial modes for movement panning strategy.
    /// </summary>
    public enum PanToolMode
    {
        /// <summary>
        /// Panning always stays as long as an other tool is not activated.
        /// </summary>
        Normal,
        /// <summary>
        /// When space key is released, last tool is activated allowing panning to be short alived.
        /// </summary>
        RestorePreviousTool
    }
}
