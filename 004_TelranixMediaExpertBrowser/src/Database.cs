/*
 * Serves as the Entity Framework context for the application's SQL Server Compact database,
 * exposing one ObjectSet and one AddTo method per settings or folder table. Its static side
 * prepares the database file once per process. A missing file is built from an embedded script; an
 * existing file is verified, repaired if needed, and updated. The next media ID is then loaded,
 * and file writes left unfinished in FileWriteSafeGuards are rolled back. Create and
 * CreateConnection run that preparation first, whereas the public constructors do not.
 */
namespace Telranix.MediaExpert.Browser {
    using System;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.SqlServerCe;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using Indexing;
    using Scripts;

    public class Database : ObjectContext {
        private ObjectSet<AppSetting> _AppSettings;
        private ObjectSet<Filter> _Filters;
        private ObjectSet<PriorityFolder> _PriorityFolders;
        private ObjectSet<ExcludedFolder> _ExcludedFolders;
        private ObjectSet<Source> _Sources;
        private ObjectSet<FileWriteSafeGuard> _FileWriteSafeGuards;
        private ObjectSet<FacebookSetting> _FacebookSettings;
        private ObjectSet<FlickrSetting> _FlickrSettings;
        private ObjectSet<PicasaSetting> _PicasaSettings;
        private ObjectSet<FileScanSetting> _FileScanSettings;

        /// <summary>
        /// Volatile, so the unlocked first check in EnsureDatabase sees a true written by another
        /// thread. It is set only after setup finishes without an exception, so a failed setup runs
        /// again on the next call.
        /// </summary>
        private static volatile bool _isDatabaseReady;
        private static readonly object LockInstance;
        /// <summary>
        /// Holds the last media ID handed out. It is seeded from the highest ID in MediaElement,
        /// and GetNextMediaId raises it atomically.
        /// </summary>
        private static long _nextMediaId;

        public Database()
            : base("name=Database", "Database") {
            // "name=Database" takes the connection string of that name from the application
            // configuration. The second argument is the default container, against which set names
            // such as "AppSettings" are resolved.
            ContextOptions.LazyLoadingEnabled = true;
        }

        public Database(string connectionString) : base(connectionString, "Database") {
            ContextOptions.LazyLoadingEnabled = true;
        }

        public Database(EntityConnection connection) : base(connection, "Database") {
            ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// Each set is created on first access and cached in its field, so later reads on the same
        /// context get the same ObjectSet instance.
        /// </summary>
        public ObjectSet<AppSetting> AppSettings {
            get {
                if ((this._AppSettings == null)) {
                    this._AppSettings = base.CreateObjectSet<AppSetting>("AppSettings");
                }
                return this._AppSettings;
            }
        }

        public ObjectSet<Filter> Filters {
            get {
                if ((this._Filters == null)) {
                    this._Filters = base.CreateObjectSet<Filter>("Filters");
                }
                return this._Filters;
            }
        }

        public ObjectSet<PriorityFolder> PriorityFolders {
            get {
                if ((this._PriorityFolders == null)) {
                    this._PriorityFolders = base.CreateObjectSet<PriorityFolder>("PriorityFolders");
                }
                return this._PriorityFolders;
            }
        }

        public ObjectSet<ExcludedFolder> ExcludedFolders {
            get {
                if ((this._ExcludedFolders == null)) {
                    this._ExcludedFolders = base.CreateObjectSet<ExcludedFolder>("ExcludedFolders");
                }
                return this._ExcludedFolders;
            }
        }

        public ObjectSet<Source> Sources {
            get {
                if ((this._Sources == null)) {
                    this._Sources = base.CreateObjectSet<Source>("Sources");
                }
                return this._Sources;
            }
        }

        public ObjectSet<FileWriteSafeGuard> FileWriteSafeGuards {
            get {
                if ((this._FileWriteSafeGuards == null)) {
                    this._FileWriteSafeGuards = base.CreateObjectSet<FileWriteSafeGuard>("FileWriteSafeGuards");
                }
                return this._FileWriteSafeGuards;
            }
        }

        public ObjectSet<FacebookSetting> FacebookSettings {
            get {
                if ((this._FacebookSettings == null)) {
                    this._FacebookSettings = base.CreateObjectSet<FacebookSetting>("FacebookSettings");
                }
                return this._FacebookSettings;
            }
        }

        public ObjectSet<FlickrSetting> FlickrSettings {
            get {
                if ((this._FlickrSettings == null)) {
                    this._FlickrSettings = base.CreateObjectSet<FlickrSetting>("FlickrSettings");
                }
                return this._FlickrSettings;
            }
        }

        public ObjectSet<PicasaSetting> PicasaSettings {
            get {
                if ((this._PicasaSettings == null)) {
                    this._PicasaSettings = base.CreateObjectSet<PicasaSetting>("PicasaSettings");
                }
                return this._PicasaSettings;
            }
        }

        public ObjectSet<FileScanSetting> FileScanSettings {
            get {
                if ((this._FileScanSettings == null)) {
                    this._FileScanSettings = base.CreateObjectSet<FileScanSetting>("FileScanSettings");
                }
                return this._FileScanSettings;
            }
        }

        /// <summary>
        /// Each AddTo method only marks the entity as Added in the named set; nothing reaches the
        /// file until SaveChanges runs on this context.
        /// </summary>
        public void AddToAppSettings(AppSetting appSetting) {
            base.AddObject("AppSettings", appSetting);
        }

        public void AddToFilters(Filter filter) {
            base.AddObject("Filters", filter);
        }

        public void AddToPriorityFolders(PriorityFolder priorityFolder) {
            base.AddObject("PriorityFolders", priorityFolder);
        }

        public void AddToExcludedFolders(ExcludedFolder excludedFolder) {
            base.AddObject("ExcludedFolders", excludedFolder);
        }

        public void AddToSources(Source source) {
            base.AddObject("Sources", source);
        }

        public void AddToFileWriteSafeGuards(FileWriteSafeGuard fileWriteSafeGuard) {
            base.AddObject("FileWriteSafeGuards", fileWriteSafeGuard);
        }

        public void AddToFacebookSettings(FacebookSetting facebookSetting) {
            base.AddObject("FacebookSettings", facebookSetting);
        }

        public void AddToFlickrSettings(FlickrSetting flickrSetting) {
            base.AddObject("FlickrSettings", flickrSetting);
        }

        public void AddToPicasaSettings(PicasaSetting picasaSetting) {
            base.AddObject("PicasaSettings", picasaSetting);
        }

        public void AddToFileScanSettings(FileScanSetting fileScanSetting) {
            AddObject("FileScanSettings", fileScanSetting);
        }

        static Database() {
            LockInstance = new object();
        }

        /// <summary>
        /// Prepares the database if this process has not done so yet, then returns a new context
        /// that the caller owns and must dispose.
        /// </summary>
        public static Database Create() {
            EnsureDatabase();
            return CreateInternal();
        }

        /// <summary>
        /// Returns an unopened connection after preparation; the caller opens and disposes it.
        /// </summary>
        public static SqlCeConnection CreateConnection() {
            EnsureDatabase();
            return new SqlCeConnection(AppEnvironment.DatabaseConnectionString);
        }

        /// <summary>
        /// Returns true when a new file was built from the script and false when an existing file
        /// was checked. EnsureDatabase runs the updates only on false, because a new file is
        /// stamped with WriteExpectedVersion here.
        /// </summary>
        private static bool CreateDatabaseIfNotExists() {
            string connectionString = AppEnvironment.DatabaseConnectionString;

            using (var engine = new SqlCeEngine(connectionString)) {
                // Repair with DeleteCorruptedRows rebuilds the file and drops rows it cannot read,
                // so some data can be lost, yet the method still reports an existing database.
                if (File.Exists(AppEnvironment.DatabaseApplicationFileName)) {
                    // Db exists, verify database
                    if (!engine.Verify()) {
                        // if verify failed, repair database
                        engine.Repair(connectionString, RepairOption.DeleteCorruptedRows);
                    }

                    return false;
                }

                var dir = Path.GetDirectoryName(AppEnvironment.DatabaseApplicationFileName);

                // Path.GetDirectoryName gives an empty result for a bare file name, and then no
                // directory is created.
                if (!String.IsNullOrEmpty(dir)) {
                    Directory.CreateDirectory(dir);
                }

                // create database if it does not exist
                engine.CreateDatabase();
            }

            try {
            var script = GetDatabaseScript();
            using (SqlCeConnection conn = new SqlCeConnection(connectionString)) {
                using (SqlCeCommand command = conn.CreateCommand()) {
                    conn.Open();

                    // The script is split on lines holding only GO, since SQL Server Compact runs
                    // one statement per command; a GO without line breaks around it is not split.
                    // Windows and Unix line ends are both accepted.
                    foreach (string currentChunk in script.Split(new[] { "\r\nGO\r\n", "\nGO\n" }, StringSplitOptions.RemoveEmptyEntries)) {
                        // Trimming removes the line breaks left around a chunk, and
                        // whitespace-only chunks are skipped, for example text after the last GO.
                        string currentQuery = currentChunk.Trim();
                        if (currentQuery.Length == 0)
                            continue;
                        command.CommandText = currentQuery;
                        try {
                            command.ExecuteNonQuery();
                        } catch (SqlCeException e) {
                            // The failing statement text is put into the message, and the
                            // SqlCeException is kept as the inner exception.
                            throw new ApplicationException(string.Format("Error In query: \r\n{0}\r\nErrorMessage:\r\n {1}", currentQuery, e.Message), e);
                        }
                    }
                }
            }
            } catch {
                // A half-built file would be taken as an existing database on the next call.
                File.Delete(AppEnvironment.DatabaseApplicationFileName);
                throw;
            }

            // These run only after every statement has succeeded; a failed script deletes the file
            // and rethrows before either happens.
            UpdateBase.WriteExpectedVersion();
            ThumbnailDatabase.DeleteThumbnails();

            return true;
        }

        private static Database CreateInternal() {
            string basicConnectionString = AppEnvironment.DatabaseConnectionString;
            // Builds an EntityClient connection string from the embedded csdl, ssdl and msl
            // metadata and the SQL CE 4.0 provider, with the plain connection string wrapped in
            // double quotes.
            string providerString = "metadata=res://*/Database.csdl|res://*/Database.ssdl|res://*/Database.msl;provider=System.Data.SqlServerCe.4.0;provider connection string=\"{0}\";";

            providerString = string.Format(providerString, basicConnectionString);
            return new Database(providerString);
        }

        /// <summary>
        /// Removes the shadow copy named after the guard ID with a ".tmp" suffix. IO and access
        /// errors are ignored, so a leftover shadow file does not stop setup.
        /// </summary>
        private static void DeleteSafeFile(Guid id) {
            var basePath = AppEnvironment.FileWriteSafeGuardPath;
            var shadowFilename = Path.Combine(basePath, id + ".tmp");

            try {
                File.Delete(shadowFilename);
            } catch (IOException) {
                /* who cares */
            } catch (UnauthorizedAccessException) {
                /* who cares */
            }
        }

        /// <summary>
        /// Uses double-checked locking. The first unlocked check keeps calls cheap once setup is
        /// done, and the second check under the lock stops two threads from both setting up. The
        /// order matters: the schema is created or updated before IDs are read and guards are
        /// rolled back, and the ready flag comes last. An exception leaves the flag false and
        /// reaches the caller.
        /// </summary>
        private static void EnsureDatabase() {
            if (!_isDatabaseReady) {
                Database db;
                bool lockTaken = false;
                try {
                    Monitor.Enter(LockInstance, ref lockTaken);

                    if (_isDatabaseReady)
                        return;

                    if (!CreateDatabaseIfNotExists()) {
                        UpdateBase.RunUpdates();
                    }

                    db = CreateInternal();
                    // Must run before any GetNextMediaId call; otherwise IDs would start from 1
                    // and could repeat existing rows.
                    LoadNextMediaId();
                    RollbackIncompletedWritebacks(db);

                    _isDatabaseReady = true;
                } finally {
                    if (lockTaken)
                        Monitor.Exit(LockInstance);
                }
            }
        }

        /// <summary>
        /// Sends the whole text as one command with no GO splitting, and does not call
        /// EnsureDatabase first.
        /// </summary>
        public static void ExecuteScript(string sqlScript) {
            using (var conn = new SqlCeConnection(AppEnvironment.DatabaseConnectionString)) {
                using (var command = conn.CreateCommand()) {
                    conn.Open();
                    try {
                        command.CommandText = sqlScript;
                        command.ExecuteNonQuery();
                    } catch (SqlCeException e) {
                        throw new ApplicationException(string.Format("Error In query: \r\n{0}\r\nErrorMessage:\r\n {1}", sqlScript, e.Message), e);
                    }
                }
            }
        }

        private static Stream GetDatabaseScriptScream() {
            var currentAssembly = typeof(Database).Assembly;
            // The Type overload prefixes the name with that type's namespace, giving
            // "Telranix.MediaExpert.Browser.Database.edmx.sqlce". It returns null when no such
            // resource exists, and then the StreamReader constructor throws ArgumentNullException.
            return currentAssembly.GetManifestResourceStream(typeof(Database), "Database.edmx.sqlce");
        }

        private static string GetDatabaseScript() {
            using (var stream = GetDatabaseScriptScream()) {
                using (var reader = new StreamReader(stream)) {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Interlocked.Increment returns the new value, so after a load of MAX = 41 the first call
        /// gives 42, or 1 for an empty table, and concurrent callers never get the same ID.
        /// </summary>
        internal static long GetNextMediaId() {
            return Interlocked.Increment(ref _nextMediaId);
        }

        private static void LoadNextMediaId() {
            var sqlString = "SELECT MAX([ID]) FROM [MediaElement]";

            using (var conn = new SqlCeConnection(AppEnvironment.DatabaseConnectionString)) {
                using (var command = conn.CreateCommand()) {
                    conn.Open();

                    command.CommandText = sqlString;

                    var result = command.ExecuteScalar();

                    // Any result that is not a boxed long, including the DBNull returned by MAX
                    // over an empty table, sets the counter to 0.
                    _nextMediaId = (result is long) ? (long)result : 0L;
                }
            }
        }

        /// <summary>
        /// Returns true when the guard can be dropped: the target's directory is missing, there is
        /// no shadow file, or the shadow has been copied back. Returns false only when an IO or
        /// access error interrupts the copy, which leaves the guard and shadow in place for the
        /// next startup.
        /// </summary>
        private static bool RollbackFile(FileWriteSafeGuard fsg) {
            try {
                var basePath = AppEnvironment.FileWriteSafeGuardPath;
                var directory = Path.GetDirectoryName(fsg.Filename);

                if (String.IsNullOrEmpty(directory) || !Directory.Exists(directory)) {
                    // Cannot perform write operation, the drive does not exist
                    return true;
                }

                var shadowFilename = Path.Combine(basePath, fsg.Id + ".tmp");

                if (!File.Exists(shadowFilename)) {
                    // No data to rollback
                    return true;
                }

                var buffer = new byte[8192];
                using (var fsr = new FileStream(shadowFilename, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                    // FileMode.Create truncates the target, so the shadow's bytes replace the
                    // file's whole contents rather than patching it.
                    using (FileStream fsw = new FileStream(fsg.Filename, FileMode.Create, FileAccess.Write)) {
                        int bytesRead;
                        do {
                            bytesRead = fsr.Read(buffer, 0, buffer.Length);
                            if (bytesRead > 0) {
                                fsw.Write(buffer, 0, bytesRead);
                            }
                        } while (bytesRead > 0);
                    }
                }

                return true;
            } catch (IOException) {
                //who cares
            } catch (UnauthorizedAccessException) {
                //who cares
            }

            return false;
        }

        /// <summary>
        /// Guards whose rollback failed stay in the table. Completed ones are marked for deletion
        /// and their shadow files are removed at once, but the row deletions are committed only by
        /// the single SaveChanges at the end. If that save fails, the next startup finds no shadow
        /// for those rows, and RollbackFile returns true, so they are dropped then.
        /// </summary>
        private static void RollbackIncompletedWritebacks(Database database) {
            foreach (var fsg in database.FileWriteSafeGuards) {
                var rollbackCompleted = RollbackFile(fsg);

                if (rollbackCompleted) {
                    database.DeleteObject(fsg);
                    DeleteSafeFile(fsg.Id);
                }
            }

            database.SaveChanges();
        }
    }
}
