namespace Telranix.Core
{
    [System.Flags]
    public enum SearchFlags
    {
        Default = 0,

        IgnoreParent = 1,

        IgnoreDirectories = 4,
        IgnoreSystemFiles = 8,
        IgnoreHiddenFiles = 16,

        /// <summary>
        /// 26 = 2 + 8 + 16. Setting this flag also sets IgnoreSystemFiles and IgnoreHiddenFiles,
        /// and bit 2 has no name of its own.
        /// </summary>
        IgnoreFiles = 26,

        IgnoreEmptyDirectories = 32
    }
}
