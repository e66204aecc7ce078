/*
 * Decides which folders an indexing walk should skip, and converts between special-folder display
 * names and real paths. The constructor freezes the caller's user exclusion set and builds a
 * second frozen set from GetSystemExludePaths, in which every entry excludes its whole subtree.
 * IsExcludedPath, ValidateDirectory and ShouldQueueDirectory then check both sets plus the
 * folder's reparse-point, system and hidden attributes. A static constructor builds one
 * process-wide array of picture and document folders, which GetUserSpecialFolder and
 * ConvertFolderFromSpecialFolder only read.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telranix.MediaExpert.Browser.Properties;

#endregion

namespace Telranix.MediaExpert.Browser.Indexing
{
    public class DirectoriesValidator
    {
        #region Readonly & Static Fields

        /// <summary>
        /// Sorted by FullPath in descending case-insensitive order; it is filled once by the static
        /// constructor and read by both static lookups.
        /// </summary>
        private static readonly UserSpecialFolder[] UserEnvironmentSpecialFolders;
        /// <summary>
        /// The caller's set itself, not a copy; the constructor freezes it, so any later Add on it
        /// by the caller throws.
        /// </summary>
        private readonly DirectorySet _userExcludedPaths;
        private readonly DirectorySet _systemExcludePaths;

        #endregion

        #region Constructors and Destructors

        static DirectoriesValidator()
        {
            var specialFolders = new List<UserSpecialFolder>
            {
                new UserSpecialFolder(Resources.MyPictures, Environment.SpecialFolder.MyPictures),
                new UserSpecialFolder(Resources.MyDocuments, Environment.SpecialFolder.Personal),
                new UserSpecialFolder(Resources.SharedPictures, Environment.SpecialFolder.CommonPictures),
                new UserSpecialFolder(Resources.SharedDocuments, Environment.SpecialFolder.CommonDocuments)
            };

            // Adds each pictures library folder whose Path is not already a FullPath in the list
            // (case-insensitive). A library that is also a known folder therefore keeps its
            // resource display name.
            foreach (var np in MediaSourcesService.PicturesLibraryFolders)
            {
                var np1 = np;
                if (specialFolders.Any(f1 => f1.FullPath.Equals(np1.Path, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                specialFolders.Add(new UserSpecialFolder(np.Name, np.Path));
            }
            // The negated comparison gives descending order, so "D:\Photos\Trip" comes before
            // "D:\Photos". GetUserSpecialFolder walks the array backwards, so it meets the
            // shorter, outer path first.
            specialFolders.Sort((x, y) => -StringComparer.OrdinalIgnoreCase.Compare(x.FullPath, y.FullPath));
            UserEnvironmentSpecialFolders = specialFolders.ToArray();
        }

        public DirectoriesValidator(DirectorySet userExcludedPaths)
        {
            if (userExcludedPaths == null)
            {
                throw new ArgumentNullException("userExcludedPaths");
            }
            // Freezing here makes Contains usable and rejects further Add calls on this shared
            // set.
            userExcludedPaths.Freeze();

            SystemExcludedPaths = new List<string>();
            var excludedPaths = new DirectorySet();
            IEnumerable<string> systemExcludePaths = GetSystemExludePaths();
            foreach (string excludedPath in systemExcludePaths)
            {
                // Every system path excludes its whole subtree. The source is a case-insensitive
                // HashSet, so no duplicates reach this loop.
                excludedPaths.Add(excludedPath, true);
                // Keeps the raw strings, without the trailing backslash that DirectorySet appends.
                SystemExcludedPaths.Add(excludedPath);
            }
            excludedPaths.Freeze();
            _systemExcludePaths = excludedPaths;
            _userExcludedPaths = userExcludedPaths;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the system excluded paths (this collection is the evaluation of the method <see cref="GetSystemExludePaths"/>).
        /// </summary>
        /// <value>
        /// The system excluded paths.
        /// </value>
        public List<string> SystemExcludedPaths { get; private set; }

        #endregion

        #region Implementation

        /// <summary>
        /// Adds both recycle-bin folder names at the root of every fixed drive, whether or not they
        /// exist there; other drive types are skipped.
        /// </summary>
        private static void AddRecycleBin(HashSet<string> paths)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType != DriveType.Fixed)
                {
                    continue;
                }
                string root = drive.RootDirectory.FullName;
                paths.Add(Path.Combine(root, "Recycler"));
                paths.Add(Path.Combine(root, "$Recycle.Bin"));
            }
        }

        /// <summary>
        /// Skips any folder for which GetFolderPath returns an empty string, such as one not
        /// defined on this machine.
        /// </summary>
        private static void AddSpecialPath(HashSet<string> paths, Environment.SpecialFolder specialFolder)
        {
            string path = Environment.GetFolderPath(specialFolder);
            if (!String.IsNullOrEmpty(path))
            {
                paths.Add(path);
            }
        }

        public static IEnumerable<string> GetSystemExludePaths()
        {
            var osVersion = Environment.OSVersion;
            // True only for NT 5.x with a nonzero minor version (5.1 and 5.2); 5.0 and 6.0 or
            // later give false. Only the AppData step at the end depends on it.
            bool isXpOrLower = osVersion.Platform == PlatformID.Win32NT && osVersion.Version.Major == 5 &&
                osVersion.Version.Minor != 0;
            var paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string profileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string usersDirectory = Path.GetDirectoryName(profileDirectory);
            if (!string.IsNullOrEmpty(usersDirectory))
            {
                try
                {
                    // An IOException or UnauthorizedAccessException during this scan ends it
                    // silently, but keeps the paths already added.
                    string[] userDirectories = Directory.GetDirectories(usersDirectory);
                    // The public profile is taken as the parent of the shared documents folder.
                    string publicDirectory = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments));
                    foreach (string userDirectory in userDirectories)
                    {
                        if (String.Equals(publicDirectory, userDirectory, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                // on vista or above, subfolders of Users\Public  are junction without reparse point, so index junction target folders as excluded                                
                                string[] subDirectories = Directory.GetDirectories(userDirectory);
                                string publicPictures = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
                                string publicDocuments = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                                foreach (string subDirectory in subDirectories)
                                {
                                    if (String.Equals(publicPictures, subDirectory, StringComparison.OrdinalIgnoreCase))
                                    {
                                        continue;
                                    }
                                    if (String.Equals(publicDocuments, subDirectory, StringComparison.OrdinalIgnoreCase))
                                    {
                                        continue;
                                    }

                                    // Excludes every child of the public profile except its
                                    // pictures and documents folders.
                                    paths.Add(subDirectory);
                                }
                                // Skips the generic handling below, so the public profile itself
                                // is not added. If the enumeration threw instead, control falls
                                // through and the whole public profile is added.
                                continue;
                            }
                            catch (IOException)
                            {

                            }
                            catch (UnauthorizedAccessException)
                            {
                                // insuficient right, try without considering junction target
                            }
                        }
                        // The current user's own profile stays indexable; every other profile
                        // folder under the same parent is excluded.
                        if (StringComparer.OrdinalIgnoreCase.Equals(userDirectory, profileDirectory))
                        {
                            continue;
                        }
                        // not public folder, add it                        
                        paths.Add(userDirectory);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            // recycle bin
            AddRecycleBin(paths);

            //avoid to scan all special directories            
            AddSpecialPath(paths, Environment.SpecialFolder.AdminTools);
            AddSpecialPath(paths, Environment.SpecialFolder.ApplicationData);
            AddSpecialPath(paths, Environment.SpecialFolder.CDBurning);
            AddSpecialPath(paths, Environment.SpecialFolder.CommonAdminTools);
            AddSpecialPath(paths, Environment.SpecialFolder.CommonApplicationData);
            AddSpecialPath(paths, Environment.SpecialFolder.CommonProgramFiles);
            AddSpecialPath(paths, Environment.SpecialFolder.CommonProgramFilesX86);
            AddSpecialPath(paths, Environment.SpecialFolder.CommonPrograms);
            AddSpecialPath(paths, Environment.SpecialFolder.CommonStartMenu);
            AddSpecialPath(paths, Environment.SpecialFolder.CommonStartup);
            AddSpecialPath(paths, Environment.SpecialFolder.Cookies);
            AddSpecialPath(paths, Environment.SpecialFolder.Favorites);
            AddSpecialPath(paths, Environment.SpecialFolder.History);
            AddSpecialPath(paths, Environment.SpecialFolder.InternetCache);
            AddSpecialPath(paths, Environment.SpecialFolder.LocalApplicationData);
            AddSpecialPath(paths, Environment.SpecialFolder.NetworkShortcuts);
            AddSpecialPath(paths, Environment.SpecialFolder.PrinterShortcuts);
            AddSpecialPath(paths, Environment.SpecialFolder.ProgramFiles);
            AddSpecialPath(paths, Environment.SpecialFolder.ProgramFilesX86);
            AddSpecialPath(paths, Environment.SpecialFolder.Recent);
            AddSpecialPath(paths, Environment.SpecialFolder.SendTo);
            AddSpecialPath(paths, Environment.SpecialFolder.StartMenu);
            AddSpecialPath(paths, Environment.SpecialFolder.Startup);
            // System, SystemX86 and Windows exclude entire OS trees, since the constructor adds
            // every entry with its subdirectories.
            AddSpecialPath(paths, Environment.SpecialFolder.System);
            AddSpecialPath(paths, Environment.SpecialFolder.SystemX86);
            AddSpecialPath(paths, Environment.SpecialFolder.Windows);

            // added heavy directories that are not index bu default too
            string programFilesDirectory = Environment.GetEnvironmentVariable("ProgramW6432");
            // ProgramW6432 names the 64-bit Program Files folder even in a 32-bit process, where
            // ProgramFiles resolves to the x86 folder. It is skipped when unset or empty.
            if (!String.IsNullOrEmpty(programFilesDirectory))
            {
                paths.Add(programFilesDirectory);
            }

            if (!isXpOrLower)
            {
                // on vista or above, all these folders are inside "ApplicationData' folder, so exclude their parents that may contains othe noisy things
                string localAndRoamingUserName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                localAndRoamingUserName = Path.GetDirectoryName(localAndRoamingUserName);

                if (!string.IsNullOrEmpty(localAndRoamingUserName))
                {
                    paths.Add(localAndRoamingUserName);
                }
            }
            // The result is a case-insensitive HashSet, so its order is unspecified and paths that
            // differ only in case appear once.
            return paths;
        }

        /// <summary>
        /// Returns the first entry whose FullPath, followed by a backslash, is a case-insensitive
        /// prefix of path, so "C:\Pics" does not match "C:\Pics2". Returns null when nothing
        /// matches.
        /// </summary>
        internal static UserSpecialFolder GetUserSpecialFolder(string path)
        {
            // Walking backwards means ascending path order, so among nested entries the outer
            // folder wins. A path equal to a FullPath with no trailing separator does not match.
            for (var index = UserEnvironmentSpecialFolders.Length - 1; index > -1; index--)
            {
                if (path.StartsWith(UserEnvironmentSpecialFolders[index].FullPath.TrimEnd('\\') + '\\', StringComparison.OrdinalIgnoreCase))
                {
                    return UserEnvironmentSpecialFolders[index];
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces a leading display-name segment with that folder's real path. Example with an
        /// entry whose DisplayName is "Pics\" and FullPath is "D:\Photos": "\Pics\Trip" becomes
        /// "Pics\Trip\", its first segment "Pics" matches, and the result is "D:\Photos" + "\Trip\"
        /// trimmed to "D:\Photos\Trip". On every early return the normalized path (leading
        /// backslashes removed, one backslash appended) comes back, not the input.
        /// </summary>
        public static string ConvertFolderFromSpecialFolder(string path)
        {
           
            // A null path throws NullReferenceException here.
            path = path.TrimStart(new[] { '\\' });
            path = path + '\\';
            var splittedPath = path.Split(new[] { '\\' });
            var splittedPathNotEmpty =
               splittedPath.Where(x => !string.IsNullOrEmpty(x));

            // With no non-empty segment, as for an empty input, path is just "\" and that becomes
            // the lookup text.
            string rootSpecialFolderText = splittedPathNotEmpty.Count() == 0
                                               ? path
                                               : splittedPathNotEmpty.FirstOrDefault
                                                    ();
            if (string.IsNullOrEmpty(rootSpecialFolderText))
            {
                return path;
            }

            // An exact, case-sensitive match of the display name against the segment plus a
            // backslash; FullPath plays no part here.
            UserSpecialFolder environmentSpecialFolder =
                UserEnvironmentSpecialFolders.FirstOrDefault
                    (
                        f =>
                        f.DisplayName == rootSpecialFolderText + '\\'
                    );

            if (environmentSpecialFolder == null)
            {
                return path;
            }

            string environmentSpecialFolderPath = environmentSpecialFolder.DisplayName.Trim(new[] { '\\' });

            // The string overload of IndexOf is case-sensitive and culture-aware. The name equals
            // the leading segment, so it is found at index 0.
            int environmentSpecialFolderPathIndex = path.IndexOf(environmentSpecialFolderPath);
            if (environmentSpecialFolderPathIndex < 0 ||
                environmentSpecialFolderPath.Length + environmentSpecialFolderPathIndex > path.Length)
            {
                return path;
            }

            // The final Trim removes the backslash appended above.
            path = (environmentSpecialFolder.FullPath +
                path.Substring(environmentSpecialFolderPathIndex + environmentSpecialFolderPath.Length)).Trim(
                    new[] { '\\' });
            return path;
        }

        /// <summary>
        /// True only when every bit of flag is set in attributes.
        /// </summary>
        private static bool HasFlag(FileAttributes attributes, FileAttributes flag)
        {
            return (attributes & flag) == flag;
        }

        /// <summary>
        /// Determines whether the path contains in excluded directories (excluded directories by the user or by system).
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns><c>true</c> if the specified path contains in excluded directories.</returns>
        internal bool IsExcludedPath(string path)
        {
            // The plain Contains matches a path added exactly, with or without subdirectories, or
            // a path lying under an entry added with subdirectories.
            if (_systemExcludePaths.Contains(path) || _userExcludedPaths.Contains(path))
            {
                return true;
            }

            try
            {
                var d = new DirectoryInfo(path);
                // A missing folder is not excluded unless one of the sets already named it.
                if (!d.Exists)
                {
                    return false;
                }

                FileAttributes attributes = d.Attributes;
                // Reparse points, system folders and hidden folders count as excluded; a failure
                // to read attributes counts as not excluded.
                return HasFlag(attributes, FileAttributes.ReparsePoint) |
                       HasFlag(attributes, FileAttributes.System) | HasFlag(attributes, FileAttributes.Hidden);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return false;
        }

        /// <summary>
        /// A folder is queued unless both it and its subtree are excluded. A hidden folder, which
        /// excludes only itself, is therefore still walked for its children.
        /// </summary>
        internal bool ShouldQueueDirectory(DirectoryInfo d)
        {
            bool directoryExcluded;
            bool subDirectoriesExcluded;

            ValidateDirectory(d, out directoryExcluded, out subDirectoriesExcluded);
            return !directoryExcluded || !subDirectoriesExcluded;
        }

        /// <summary>
        /// Sets two flags: directoryExcluded for the folder itself and subDirectoriesExcluded for
        /// its subtree. If the attributes cannot be read, both stay false.
        /// </summary>
        internal void ValidateDirectory(DirectoryInfo d, out bool directoryExcluded, out bool subDirectoriesExcluded)
        {
            directoryExcluded = subDirectoriesExcluded = false;
            FileAttributes attributes;
            try
            {
                attributes = d.Attributes;
            }
            catch (IOException) //invalid file or directory
            {
                return;
            }
            catch (UnauthorizedAccessException) // insufficient right to access file or directory attributes
            {
                return;
            }
            string directoryName = d.FullName;
            // A reparse point, such as a junction or symbolic link, excludes the folder and its
            // whole subtree at once, before any set lookup.
            directoryExcluded = subDirectoriesExcluded = HasFlag(attributes, FileAttributes.ReparsePoint);
            if (directoryExcluded)
            {
                return;
            }
            bool subDirectoryExcluded;
            // The out overload of Contains consults only entries added with subdirectories and
            // stores the same value it returns, so a hit here sets both flags.
            directoryExcluded = directoryExcluded | _systemExcludePaths.Contains(directoryName, out subDirectoryExcluded);
            subDirectoriesExcluded = subDirectoriesExcluded | subDirectoryExcluded;
            if (directoryExcluded && subDirectoriesExcluded)
            {
                return;
            }
            // User entries follow the same rule: one added without subdirectories is not seen
            // here, unlike in IsExcludedPath.
            directoryExcluded = directoryExcluded | _userExcludedPaths.Contains(directoryName, out subDirectoryExcluded);
            subDirectoriesExcluded = subDirectoriesExcluded | subDirectoryExcluded;

            // System and hidden attributes exclude only the folder itself, never its subfolders.
            directoryExcluded = directoryExcluded | (HasFlag(attributes, FileAttributes.System) | HasFlag(attributes, FileAttributes.Hidden));
        }

        #endregion
    }
}
