namespace Telranix.AldeTro.DesignSurface.ViewModels {

    /// <summary>
    /// Enumerates the duplex printing modes.
    /// </summary>
    public enum DuplexMode {
        /// <summary>
        /// OneSided is the default value 0, used when no mode is set.
        /// </summary>
        OneSided,
        TwoSidedManual,
        TwoSidedAuto
    }
}
