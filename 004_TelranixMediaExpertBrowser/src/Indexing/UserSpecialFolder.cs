using System;

namespace Telranix.MediaExpert.Browser.Indexing
{
    /// <summary>
    /// A user folder shown under a display name (for example "My Pictures\") in place of its path.
    /// </summary>
    internal sealed class UserSpecialFolder
    {
        internal UserSpecialFolder(string name, Environment.SpecialFolder folder)
            : this(name, Environment.GetFolderPath(folder))
        {
        }

        internal UserSpecialFolder(string name, string fullPath)
        {
            DisplayName = name + '\\';
            FullPath = fullPath;
        }

        /// <summary>
        /// The name followed by a backslash.
        /// </summary>
        internal string DisplayName { get; private set; }

        internal string FullPath { get; private set; }
    }
}
