/*
 * Holds directory paths and answers case-insensitively whether a path was listed or lies beneath a
 * listed subtree. Paths are normalized to end with one backslash. Exact entries go into a hash
 * set, and subtree entries go into a sorted list with no nested entries, so a binary search plus a
 * look at the neighbours finds any covering ancestor. Callers must Add everything, call Freeze,
 * and only then call Contains; each step throws if used out of order.
 */
#region Using directives

using System;
using System.Collections.Generic;

#endregion

namespace Telranix.MediaExpert.Browser.Indexing
{
    public sealed class DirectorySet
    {
        #region Readonly & Static Fields


        /// <summary>
        /// Every normalized path ever added, used only for exact lookups.
        /// </summary>
        private readonly HashSet<string> _directories;
        /// <summary>
        /// Sorted case-insensitively; no entry is a prefix of another.
        /// </summary>
        private readonly List<string> _subDirectories;

        #endregion

        #region Constructors and Destructors

        public DirectorySet()
        {
            _directories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            _subDirectories = new List<string>();
        }


        #endregion

        #region Properties
        public bool IsFrozen { get; private set; }

        #endregion

        #region Public Methods

        public void Add(string directory, bool withSubdirectories)
        {
            if (IsFrozen)
            {
                throw new InvalidOperationException("DirectorySet is frozen.");
            }
            directory = FormatPath(directory);
            _directories.Add(directory);
            if (withSubdirectories)
            {
                // Example: with "C:\A\B\" stored, adding "C:\A\" inserts it and then removes
                // "C:\A\B\". A later "C:\A\B\C\" is dropped, because "C:\A\" sits just before its
                // slot and is a prefix of it.
                int index = _subDirectories.BinarySearch(directory, StringComparer.OrdinalIgnoreCase);
                if (index < 0)
                {
                    index = ~index;
                    // A parent added after some of its children removes them, so no entry is
                    // covered by another one.
                    if (!IsParentDirectoryAtIndex(index, directory))
                    {
                        _subDirectories.Insert(index, directory);
                        // Entries under the new directory form one contiguous run right after it
                        // in sorted order, so removing while the next entry matches clears them
                        // all.
                        while ((index + 1 < _subDirectories.Count) && _subDirectories[index + 1].StartsWith(directory, StringComparison.OrdinalIgnoreCase))
                        {
                            _subDirectories.RemoveAt(index + 1);
                        }
                    }
                }
            }
        }


        public bool Contains(string directory)
        {
            return Contains(directory, false);
        }

        public bool Contains(string directory, out bool isSubDirectoriesExcluded)
        {
            // Returns the same value it stores, and that value ignores the exact-entry set.
            return isSubDirectoriesExcluded = Contains(directory, true);
        }


        private bool Contains(string directory, bool checkSubDirectoriesExclusion)
        {
            
            if (!IsFrozen)
            {
                throw new InvalidOperationException("DirectorySet must be frozen.");
            }


            directory = FormatPath(directory);
            if (!checkSubDirectoriesExclusion && _directories.Contains(directory))
            {
                return true;
            }
            int index = _subDirectories.BinarySearch(directory, StringComparer.OrdinalIgnoreCase);
            // Since no stored entry lies under another, an ancestor can only sit just before the
            // insertion point. The trailing backslash keeps "C:\Pics\" from matching "C:\Pics2\".
            return (index >= 0) || IsParentDirectoryAtIndex(~index, directory);
        }

        public void Freeze()
        {
            IsFrozen = true;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// A null or empty path throws ArgumentNullException. Otherwise a backslash is appended if
        /// missing, so "C:\A" and "C:\A\" are the same entry.
        /// </summary>
        private static string FormatPath(string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                throw new ArgumentNullException("directory");
            }
            if (directory[directory.Length - 1] != '\\')
            {
                directory += '\\';
            }
            return directory;
        }

        /// <summary>
        /// Tests the entries at index and index - 1 as prefixes of d; a negative index gives false.
        /// </summary>
        private bool IsParentDirectoryAtIndex(int index, string d)
        {
            if (index < 0)
            {
                return false;
            }
            if ((index < _subDirectories.Count) && (d.StartsWith(_subDirectories[index], StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            return (index > 0) && (d.StartsWith(_subDirectories[index - 1], StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
