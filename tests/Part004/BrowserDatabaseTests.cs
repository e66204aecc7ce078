/*
 * Tests the browser's SQL Server Compact database and its media file cache inside a per-instance
 * temp folder. The constructor installs that folder into AppEnvironment's private statics by
 * reflection and nulls the database file name and cache path alongside it. Database tests create
 * an empty file with SqlCeEngine, run upgrade steps directly, and check each result through
 * Scalar, which opens a fresh connection for every statement. The remaining tests cover
 * DirectorySet coverage, the CacheService write/read/remove cycle, ObservableEntityCollection over
 * a BindingList-backed query, and RemoveAccent.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Scripts;
using Xunit;

namespace BRAVATRO.Tests
{
    /// <summary>
    /// The browser's database (over the SqlCe stand-in) and media cache. Only WPF-free paths run
    /// here: RunUpdates, the tag services and the Entity Framework context load WPF.
    /// </summary>
    public class Part004BrowserDatabaseTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "part004-" + Guid.NewGuid().ToString("N"));

        public Part004BrowserDatabaseTests()
        {
            Directory.CreateDirectory(_folder);
            // Every path of the part (database, thumbnails, cache) follows this data folder.
            SetStatic(typeof(AppEnvironment), "_currentLocalApplicationData", _folder);
            // Statics outlive each test instance and xUnit fixes no test order, so the two derived
            // paths are nulled rather than left pointing at another test's folder.
            SetStatic(typeof(AppEnvironment), "_databaseApplicationFileName", null);
            SetStatic(typeof(AppEnvironment), "_cachePath", null);
        }

        public void Dispose()
        {
            // A delete failure, such as a file still in use, leaves the folder behind instead of
            // failing an otherwise passing test.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        private static void SetStatic(Type type, string field, object value)
        {
            // GetField returns null for a renamed or missing field, so a mismatched name fails the
            // constructor with a NullReferenceException.
            type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        private static object Scalar(string sql)
        {
            // Each call opens and disposes its own connection. The helper also runs INSERTs, for
            // which ExecuteScalar returns null.
            using (var connection = new SqlCeConnection(AppEnvironment.DatabaseConnectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// An empty database file taken through every upgrade step in order, as RunUpdates does.
        /// </summary>
        private static void CreateUpgradedDatabase()
        {
            using (var engine = new SqlCeEngine(AppEnvironment.DatabaseConnectionString))
                engine.CreateDatabase();
            // There is no upper bound: the chain ends at the first UpdateN type that does not
            // exist, so a gap in the numbering stops it early.
            for (int version = 1; ; version++)
            {
                var type = typeof(UpdateBase).Assembly.GetType("Telranix.MediaExpert.Browser.Scripts.Update" + version);
                if (type == null) break;
                ((UpdateBase)Activator.CreateInstance(type)).Run();
            }
        }

        [Fact]
        public void UpgradeSteps_BringEmptyDatabaseToTheSchemaTheIndexerWrites()
        {
            CreateUpgradedDatabase();

            // All steps together must leave the Version row at 9.
            Assert.Equal(9L, Convert.ToInt64(Scalar("SELECT [Value] FROM [Version]")));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM [AppSetting] WHERE [IsMaximized] = 1")));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM [AppSetting] WHERE [ScanPictureLibrary] = 1")));
            Assert.Null(Scalar("SELECT [Folders] FROM [PicasaSetting]"));
            // After the upgrades the SendPhotosSetting table must be gone, so querying it throws.
            Assert.Throws<SqlCeException>(() => Scalar("SELECT COUNT(*) FROM [SendPhotosSetting]"));

            // The indexer's own INSERT runs against the upgraded table.
            using (var connection = new SqlCeConnection(AppEnvironment.DatabaseConnectionString))
            {
                connection.Open();
                using (var inserter = new MediaDbUpdater(connection, MediaDbUpdater.InsertSql))
                {
                    // Every private SqlCeParameter field is first set to DBNull, so each parameter
                    // holds a value before the specific columns below are filled.
                    foreach (var field in typeof(MediaDbUpdater).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(SqlCeParameter)))
                        ((SqlCeParameter)field.GetValue(inserter)).Value = DBNull.Value;
                    // Id 7 is the key the final SELECT reads the filename back by.
                    inserter.Id.Value = 7L;
                    inserter.SourceId.Value = Guid.NewGuid();
                    inserter.Filename.Value = "a.jpg";
                    // The parameters are grouped by the value type they receive: long here, int
                    // and bool below.
                    foreach (var p in new[] { inserter.DateTaken, inserter.FileCreateTime, inserter.FileModifiedTime, inserter.FileSize, inserter.InspectTimestamp })
                        p.Value = 0L;
                    foreach (var p in new[] { inserter.PixelHeight, inserter.PixelWidth, inserter.Rating })
                        p.Value = 0;
                    foreach (var p in new[] { inserter.HasThumbnail, inserter.InspectMetadataDone, inserter.PersonRecognitionDone, inserter.Writeback })
                        p.Value = false;
                    inserter.Execute();
                }
            }
            Assert.Equal("a.jpg", Scalar("SELECT [Filename] FROM [MediaElement] WHERE [Id] = 7"));
        }

        [Fact]
        public void UpgradeStep1_TrimsKeywordsAndMergesTheDuplicatesInMediaKeywordLists()
        {
            using (var engine = new SqlCeEngine(AppEnvironment.DatabaseConnectionString))
                engine.CreateDatabase();
            // Update1 runs first to create the schema; the seeded rows below are then cleaned by
            // calling TrimKeywords alone.
            new Update1().Run();
            // Rows: 1 'sunset', 2 ' Sunset ' (padding and a capital), 3 blank, 4 ' Beach' (leading
            // space).
            Scalar("INSERT INTO [Keyword] ([Id],[Word]) VALUES (1,'sunset')");
            Scalar("INSERT INTO [Keyword] ([Id],[Word]) VALUES (2,' Sunset ')");
            Scalar("INSERT INTO [Keyword] ([Id],[Word]) VALUES (3,'  ')");
            Scalar("INSERT INTO [Keyword] ([Id],[Word]) VALUES (4,' Beach')");
            // Placeholders are {0} the id, {1} the source GUID and {2} the keyword list, written
            // as ids between semicolons with leading and trailing ones.
            const string media = "INSERT INTO [MediaElement] ([Id],[SourceId],[FileSize],[FileCreateTime],[FileModifiedTime],[HasThumbnail],[PixelHeight],[PixelWidth],[Rating],[Keywords]) VALUES ({0},'{1}',0,0,0,0,0,0,0,'{2}')";
            Scalar(string.Format(media, 1, Guid.NewGuid(), ";2;3;4;"));
            Scalar(string.Format(media, 2, Guid.NewGuid(), ";1;2;"));

            // TrimKeywords is private, so it is invoked by reflection; any failure inside arrives
            // wrapped in TargetInvocationException.
            typeof(Update1).GetMethod("TrimKeywords", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Update1(), null);

            // " Sunset " joins "sunset", the blank word goes, " Beach" is trimmed in place.
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM [Keyword]")));
            Assert.Equal("Beach", Scalar("SELECT [Word] FROM [Keyword] WHERE [Id] = 4"));
            // Traced: in ";2;3;4;" id 2 becomes 1 and blank id 3 is dropped, giving ";1;4;". In
            // ";1;2;" the 2 becomes 1 and the duplicate collapses to ";1;".
            Assert.Equal(";1;4;", Scalar("SELECT [Keywords] FROM [MediaElement] WHERE [Id] = 1"));
            Assert.Equal(";1;", Scalar("SELECT [Keywords] FROM [MediaElement] WHERE [Id] = 2"));
        }

        [Fact]
        public void UpgradeStep1_KeepsKeywordsThatDifferOnlyInCase()
        {
            using (var engine = new SqlCeEngine(AppEnvironment.DatabaseConnectionString))
                engine.CreateDatabase();
            new Update1().Run();
            Scalar("INSERT INTO [Keyword] ([Id],[Word]) VALUES (1,'Sunset')");
            Scalar("INSERT INTO [Keyword] ([Id],[Word]) VALUES (2,'sunset')");
            Scalar("INSERT INTO [Keyword] ([Id],[Word]) VALUES (3,' Beach')");
            Scalar("INSERT INTO [MediaElement] ([Id],[SourceId],[FileSize],[FileCreateTime],[FileModifiedTime],[HasThumbnail],[PixelHeight],[PixelWidth],[Rating],[Keywords]) VALUES (1,'" + Guid.NewGuid() + "',0,0,0,0,0,0,0,';2;3;')");

            typeof(Update1).GetMethod("TrimKeywords", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Update1(), null);

            // Three rows go in and two remain: id 2 'sunset' is folded into id 1 'Sunset', and '
            // Beach' is kept.
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM [Keyword]")));
            // ";2;3;" becomes ";1;3;" because id 2 now points at id 1.
            Assert.Equal(";1;3;", Scalar("SELECT [Keywords] FROM [MediaElement] WHERE [Id] = 1"));
        }

        [Fact]
        public void DirectorySet_ParentAddedAfterItsChildCoversTheChildsSiblings()
        {
            var set = new DirectorySet();
            set.Add(@"C:\Photos\2010", true);
            set.Add(@"C:\Photos", true);
            // Both adds happen before Freeze, and C:\Photos\2011 was never added, so a true result
            // can only come from the later-added parent.
            set.Freeze();
            Assert.True(set.Contains(@"C:\Photos\2011"));
        }

        [Fact]
        public void MediaCache_KeepsAWrittenItemUntilItIsRemoved()
        {
            var cache = new Telranix.MediaExpert.Browser.Caching.CacheService();
            var none = Telranix.MediaExpert.Browser.Caching.CancellationToken.None;
            using (var stream = cache.GetWriteStream("7", ".png", none))
            {
                stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
                // The three bytes are marked complete before the using block disposes the stream.
                stream.MarkAsCompleted();
            }
            string path = cache.GetFilePath("7");
            Assert.True(cache.Exists("7"));
            // GetFilePath takes only the key, yet the path carries the extension given at write
            // time.
            Assert.EndsWith(".png", path);
            using (var stream = cache.GetReadStream("7", ".png", none))
                Assert.Equal(3, stream.Read(new byte[8], 0, 8));

            cache.Remove("7");
            Assert.False(cache.Exists("7"));
            // Remove deletes the backing file as well as dropping the key.
            Assert.False(File.Exists(path));
        }

        /// <summary>
        /// A minimal EntityObject subclass, so the collection can be built over entities without a
        /// model.
        /// </summary>
        private sealed class Entity : EntityObject { }

        /// <summary>A query whose binding list is a plain BindingList, which reports deletions as EF's lists do.</summary>
        private sealed class BoundQuery : EnumerableQuery<Entity>, IListSource
        {
            private readonly BindingList<Entity> _list;
            /// <summary>
            /// Passing the list to the base class makes enumerating the query walk the same list
            /// that GetList exposes.
            /// </summary>
            public BoundQuery(BindingList<Entity> list) : base(list) { _list = list; }
            /// <summary>
            /// False means GetList returns the entity list itself, not a list of lists.
            /// </summary>
            public bool ContainsListCollection { get { return false; } }
            public IList GetList() { return _list; }
        }

        [Fact]
        public void ObservableEntityCollection_MirrorsAnItemRemovedFromTheList()
        {
            Entity first = new Entity(), second = new Entity();
            var list = new BindingList<Entity> { first, second };
            var mirror = new ObservableEntityCollection<Entity>(new BoundQuery(list));

            // Removing through the BindingList raises an ItemDeleted ListChanged event, which the
            // mirror must follow by dropping first.
            list.RemoveAt(0);

            Assert.Equal(new[] { second }, mirror.ToArray());
        }

        /// <summary>
        /// Letters with no marks to strip must come back unchanged, one for one.
        /// </summary>
        [Fact]
        public void RemoveAccent_KeepsTheLettersOfItsCodePage()
        {
            // The search filter compares words through RemoveAccent, so Hebrew words must survive it.
            Assert.Equal("\u05E9\u05DC\u05D5\u05DD", "\u05E9\u05DC\u05D5\u05DD".RemoveAccent());
        }
    }
}
