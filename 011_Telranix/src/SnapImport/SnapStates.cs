namespace SnapImport
{
    /// <summary>
    /// Values of <see cref="SNInfo.SNState"/>.
    /// </summary>
    public static class SNState
    {
        public const int Valid = 1;
    }

    /// <summary>
    /// Values of <see cref="SNInfo.InstallMode"/> (SnapMapping.INSTALL_MODE_COMPLETE and INSTALL_MODE_DEMO).
    /// </summary>
    public static class InstallMode
    {
        public const byte Registered = SnapMapping.INSTALL_MODE_COMPLETE;
        public const byte Shareware = SnapMapping.INSTALL_MODE_DEMO;
    }

    /// <summary>
    /// Values of <see cref="SNInfo.ExpireMode"/> (SnapMapping.EXPIRE_*).
    /// </summary>
    public static class ExpireMode
    {
        public const byte None = SnapMapping.EXPIRE_UNKNOWN;
        public const byte Weeks = SnapMapping.EXPIRE_TIME_WEEKS;
        public const byte Days = SnapMapping.EXPIRE_TIME_DAYS;
    }
}
