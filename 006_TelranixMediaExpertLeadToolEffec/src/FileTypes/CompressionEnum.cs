namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    /// <summary>
    /// Image Compression Types
    /// </summary>
    public enum CompressionEnum
    {
        /// <summary>
        /// Run Length Compression
        /// </summary>
        RleCompressed = 0,
        /// <summary>
        /// No Compression
        /// </summary>
        Uncompressed = 1,
    }
}
