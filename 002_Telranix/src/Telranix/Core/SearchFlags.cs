namespace Telranix.Core
{
    [System.Flags]
    public enum SearchFlags
    {
        Default = 0,
        None = Default,

        IgnoreParent = 1,

        IgnoreDirectories = 4,
        IgnoreSystemFiles = 8,
        IgnoreHiddenFiles = 16,

        /// <summary>
        /// 26 = 2 + 8 + 16. Setting this flag also sets IgnoreSystemFiles and IgnoreHiddenFiles,
        /// and bit 2 has no name of its own.
        /// </summary>
        IgnoreFiles = 26,

        IgnoreEmptyDirectories = 32,

        // Names the browser and data parts use for the same filters: a directories-only listing
        // ignores files. Files, directories and empty directories are listed by default, so Files
        // and the Include names set nothing (the data file system lists no files under OnlyFiles).
        Files = Default,
        OnlyFiles = IgnoreDirectories,
        Directories = IgnoreFiles,
        OnlyDirectories = IgnoreFiles,
        IncludeDirectories = Default,
        IncludeEmptyDirectories = Default,
        AllowEmpty = IgnoreEmptyDirectories,

        OnlyTopLevelDirectories = 64,
        RecursiveSearch = 128,
        RecurseSubDirectories = RecursiveSearch,
        RelativePath = 256,
        SortOrder = 512,
        SubDirectoriesFirst = 1024,
        ExcludedIgnored = 2048
    }
}
