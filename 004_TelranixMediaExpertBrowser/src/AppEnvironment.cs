using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Telranix.MediaExpert.Browser
{
    /// <summary>
    /// Utility class for even more easy access to application path.
    /// </summary>
    /// <remarks>Suppose you are on Windows XP with an user named toto. </remarks>
    /// <example>
    /// <para>AppDomain.CurrentDomain.BaseDirectory returns MyCurrentApp.exe file directory, example : C:\MyCurrentApp </para>
    /// <para>
    /// AppEnvironment.CurrentLocalDatapath returns, example :
    /// C:\Documents and Settings\toto\Local Settings\Application Data\MyCurrentApp.
    /// </para>
    /// </example>
    public static class AppEnvironment
    {
        #region Fields

        /// <summary>
        /// Holds the product name once it has been resolved; null until then, and it stays null
        /// while no entry assembly is available, so the lookup is retried on each read.
        /// </summary>
        static string _applicationProductName;

        static string _cachePath;

        static string _currentLocalApplicationData;

        static string _databaseApplicationFileName;

        static string _eMailPath;

        static string _fileWriteSafeGuardPath;

        static string _paSharingPath;

        static string _projectFileName;

        static string _temporarySavePath;

        static string _thumbnailPath;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the application product name.
        /// </summary>
        /// <value>The application product name.</value>
        internal static string ApplicationProductName
        {
            get
            {
                if (_applicationProductName != null)
                {
                    return _applicationProductName;
                }
                // Every path below is derived from this name, so a null here makes all of them
                // return null rather than throw.
                Assembly assembly = Assembly.GetEntryAssembly();
                // This code can be invoked in designer so entry assembly can be null
                if (assembly == null)
                {
                    return null;
                }
                IEnumerable<AssemblyProductAttribute> productAttributes = assembly.GetCustomAttributes(false).OfType<AssemblyProductAttribute>();
                // Falls back to the assembly simple name when no AssemblyProductAttribute is
                // present, so a resolved name is never null.
                _applicationProductName = productAttributes.Select(p => p.Product).FirstOrDefault() ?? assembly.GetName().Name;
                return _applicationProductName;
            }
        }

        /// <summary>
        /// Gets the cache path.
        /// </summary>
        /// <value>The cache path.</value>
        public static string CachePath
        {
            get
            {
                if (_cachePath != null)
                {
                    return _cachePath;
                }
                // A null base path is not cached, so a later call made once an entry assembly
                // exists can still succeed.
                string currentApplicationDataPath = CurrentLocalApplicationDataPath;
                if (currentApplicationDataPath == null)
                {
                    return null;
                }
                _cachePath = Path.Combine(currentApplicationDataPath, "Cache");
                return _cachePath;
            }
        }


        /// <summary>
        /// Gets the product local datapath.
        /// </summary>
        /// <value>
        /// The product datapath, example : C:\Documents and Settings\toto\Local Settings\Application Data\TestWPFForDC
        /// </value>
        public static string CurrentLocalApplicationDataPath
        {
            get
            {
                if (_currentLocalApplicationData != null)
                {
                    return _currentLocalApplicationData;
                }
                string productName = ApplicationProductName;
                if (productName == null)
                {
                    return null;
                }
                // The folder is not created here; callers that need it on disk must create it
                // themselves.
                string localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // For a product named Browser this gives the LocalApplicationData folder followed
                // by \Browser.
                _currentLocalApplicationData = Path.Combine(localApplicationData, productName);
                return _currentLocalApplicationData;
            }
        }

        /// <summary>
        /// Gets the database application file name.
        /// </summary>
        /// <value>The database application file name.</value>
        internal static string DatabaseApplicationFileName
        {
            get
            {
                if (_databaseApplicationFileName != null)
                {
                    return _databaseApplicationFileName;
                }
                string dataPath = CurrentLocalApplicationDataPath;
                if (dataPath == null)
                {
                    return null;
                }
                // Only the file path is built; the database file itself is not created or checked.
                _databaseApplicationFileName = Path.Combine(dataPath, "Database.sdf");
                return _databaseApplicationFileName;
            }
        }

        /// <summary>
        /// Gets a valid connection string allowing the connection of database.
        /// This path have the following structure : AppEnvironment.CurrentLocalDatapath + @"\Database.sdf". 
        /// </summary>
        /// <value> The database connection string.</value>
        internal static string DatabaseConnectionString
        {
            get
            {
                // When no product name is available, Data Source is formatted as an empty value
                // rather than failing.
                return string.Format(";Data Source={0};Password=<database-password>", DatabaseApplicationFileName);
            }
        }

        /// <summary>
        /// Gets the mail path.
        /// </summary>
        /// <value>The mail path, example : C:\Documents and Settings\toto\Local Settings\Application Data\MyCurrentApp\Mail</value>
        /// <remarks>The default directory is created if this directory is not found. </remarks>
        public static string EMailPath
        {
            get
            {
                if (_eMailPath != null)
                {
                    // The existence check is repeated on every read, so a folder deleted while the
                    // program runs is created again before the path is returned.
                    if (!Directory.Exists(_eMailPath))
                    {
                        Directory.CreateDirectory(_eMailPath);
                    }
                    return _eMailPath;
                }
                string dataPath = CurrentLocalApplicationDataPath;
                if (dataPath == null)
                {
                    return null;
                }
                // Unlike CachePath and ThumbnailPath, this folder is created on first access.
                _eMailPath = Path.Combine(dataPath, "EMail");
                if (!Directory.Exists(_eMailPath))
                {
                    Directory.CreateDirectory(_eMailPath);
                }
                return _eMailPath;
            }
        }

        /// <summary>
        /// Gets the file write safe guard path.
        /// Defined by the path "\CurrentLocalApplicationDataPath\FileWriteSafeGuard".
        /// </summary>
        /// <value>The file write safe guard path.</value>
        internal static string FileWriteSafeGuardPath
        {
            get
            {
                if (_fileWriteSafeGuardPath != null)
                {
                    return _fileWriteSafeGuardPath;
                }
                string dataPath = CurrentLocalApplicationDataPath;
                // Returns null without caching when no product name is known, the same result as
                // the other paths reach by an early return.
                if (dataPath != null)
                {
                    _fileWriteSafeGuardPath = Path.Combine(dataPath, "FileWriteSafeGuard");
                }
                return _fileWriteSafeGuardPath;
            }

        }


        /// <summary>
        /// Gets the print artist sharing path.
        /// </summary>
        /// <value>The print artist sharing path.</value>
        public static string PrintArtistSharingPath
        {
            get
            {
                if (_paSharingPath != null)
                {
                    // As with EMailPath, the folder is recreated on each read if it has gone
                    // missing.
                    if (!Directory.Exists(_paSharingPath))
                    {
                        Directory.CreateDirectory(_paSharingPath);
                    }
                    return _paSharingPath;
                }
                string dataPath = CurrentLocalApplicationDataPath;
                if (dataPath == null)
                {
                    return null;
                }
                _paSharingPath = Path.Combine(dataPath, "PASharing");
                if (!Directory.Exists(_paSharingPath))
                {
                    Directory.CreateDirectory(_paSharingPath);
                }
                return _paSharingPath;
            }
        }

        /// <summary>
        /// Gets the project file name.
        /// This is the name of the file created by the photo browser to remember changes made in project.
        /// The path is defined by CurrentLocalApplicationDataPath\Project.NGMPROJECT
        /// </summary>
        /// <value>The project file name.</value>
        public static string ProjectFileName
        {
            get
            {
                if (_projectFileName != null)
                {
                    return _projectFileName;
                }
                string dataPath = CurrentLocalApplicationDataPath;
                if (dataPath == null)
                {
                    return null;
                }
                // Only the path is built; the file is neither created nor checked.
                _projectFileName = Path.Combine(dataPath, "Project.NGMPROJECT");
                return _projectFileName;
            }
        }

        /// <summary>
        /// Gets the temporary save path.
        /// </summary>
        /// <value>The temporary save path.</value>
        public static string TemporarySavePath
        {
            get
            {
                if (_temporarySavePath != null)
                {
                    // As with EMailPath, the folder is recreated on each read if it has gone
                    // missing.
                    if (!Directory.Exists(_temporarySavePath))
                    {
                        Directory.CreateDirectory(_temporarySavePath);
                    }
                    return _temporarySavePath;
                }
                string dataPath = CurrentLocalApplicationDataPath;
                if (dataPath == null)
                {
                    return null;
                }
                _temporarySavePath = Path.Combine(dataPath, "TemporarySave");
                if (!Directory.Exists(_temporarySavePath))
                {
                    Directory.CreateDirectory(_temporarySavePath);
                }
                return _temporarySavePath;
            }
        }

        /// <summary>
        /// Gets the thumbnail path.
        /// </summary>
        /// <value>The thumbnail path.</value>
        internal static string ThumbnailPath
        {
            get
            {
                if (_thumbnailPath != null)
                {
                    return _thumbnailPath;
                }
                string dataPath = CurrentLocalApplicationDataPath;
                if (dataPath == null)
                {
                    return null;
                }
                // Only the path is built; the folder is not created here, unlike EMailPath.
                _thumbnailPath = Path.Combine(dataPath, "Thumbnails");
                return _thumbnailPath;
            }
        }

        #endregion Properties
    }
}
