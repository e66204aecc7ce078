/*
 * Exercises the design module's data layer against SQL Server Compact databases. One test builds a
 * fresh database from the schema embedded as Data.sql and stores a DbTemplate through its paired
 * parameters and values. Another opens the data written into 013_BRAVATROShell's build output
 * (Data.sdf, data.zip and Data/PaperKindMap.csv) and checks that paper kind 86, its template and
 * the image, clipart and text entries can all be found. The last checks AsyncLoader's queue with
 * events that hold its worker at known points.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Threading;
using Telranix.AldeTro.Data;
using Telranix.Core;
using Xunit;

namespace BRAVATRO.Tests
{
    public class Part009DataTests
    {
        /// <summary>
        /// Runs one statement, with optional parameters, on an open connection and disposes the
        /// command.
        /// </summary>
        static void Execute(SqlCeConnection connection, string sql, SqlCeParameter[] parameters = null)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (parameters != null) command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts a row the way the data objects are written: parameters and values paired by position.
        /// </summary>
        static void Insert(SqlCeConnection connection, string table, SqlCeParameter[] parameters, object[] values)
        {
            // Values are assigned to parameters by position, so a length mismatch would leave
            // parameters unset or values unused.
            Assert.Equal(parameters.Length, values.Length);
            for (int i = 0; i < values.Length; i++) parameters[i].Value = values[i];
            var names = parameters.Select(p => p.ParameterName).ToList();
            // Column names are the parameter names without their first character, so a parameter
            // @FileName fills the column FileName.
            Execute(connection, "INSERT INTO " + table + " (" + string.Join(", ", names.Select(n => n.Substring(1))) +
                ") VALUES (" + string.Join(", ", names) + ")", parameters);
        }

        [Fact]
        public void TemplateStoredThroughItsParametersReadsBackFromTheShippedSchema()
        {
            // A new GUID in the file name keeps runs from sharing a database; the finally block
            // deletes the file.
            var file = Path.Combine(Path.GetTempPath(), "part009-" + Guid.NewGuid().ToString("N") + ".sdf");
            var connectionString = "Data Source=" + file;
            try
            {
                // The engine creates the empty database file and is disposed before the connection
                // opens it.
                using (var engine = new SqlCeEngine(connectionString)) engine.CreateDatabase();
                using (var connection = new SqlCeConnection(connectionString))
                {
                    connection.Open();
                    string schema;
                    // GetManifestResourceStream returns null when no resource has this name, and
                    // the StreamReader constructor then throws.
                    using (var reader = new StreamReader(typeof(DbTemplate).Assembly.GetManifestResourceStream("Data.sql")))
                        schema = reader.ReadToEnd();
                    // Each statement runs as its own command; empty pieces, such as the text after
                    // the last semicolon, are skipped.
                    foreach (var statement in schema.Split(';').Where(s => s.Trim().Length > 0))
                        Execute(connection, statement);

                    var template = new DbTemplate
                    {
                        PaperKindId = 3, Guid = Guid.NewGuid(), FileName = "card", Extension = ".pptx", IsLandscape = true,
                        Version = new Version(1, 2), CreationTime = new DateTime(2020, 1, 2), TouchCount = 4,
                        TouchTime = new DateTime(2021, 3, 4), IsHidden = false,
                    };
                    Insert(connection, "Templates", template.GetParameters(true), template.GetValues(true));

                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT PaperKindId, FileName, Version, TouchCount, TouchTime, IsLandscape FROM Templates";
                        using (var reader = command.ExecuteReader())
                        {
                            Assert.True(reader.Read());
                            Assert.Equal(3, reader.GetInt32(0));
                            Assert.Equal("card", reader.GetString(1));
                            // The Version is read back as text, so Version(1, 2) is stored as
                            // "1.2".
                            Assert.Equal("1.2", reader.GetString(2));
                            Assert.Equal(4, reader.GetInt32(3));
                            Assert.Equal(new DateTime(2021, 3, 4), Convert.ToDateTime(reader.GetValue(4)));
                            Assert.True(reader.GetBoolean(5));
                        }
                    }
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        static object Scalar(SqlCeConnection connection, string sql)
        {
            // Row converts every field with Convert.ToString, so Scalar yields text: "cm" compares
            // directly and 771 converts back to int.
            return Row(connection, sql)[0];
        }

        /// <summary>The first row's values, as text; @kind is paper kind 86.</summary>
        static string[] Row(SqlCeConnection connection, string sql)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                // Every query gets @kind = 86, whether or not its text uses it.
                command.Parameters.Add(new SqlCeParameter("@kind", System.Data.SqlDbType.Int) { Value = 86 });
                using (var reader = command.ExecuteReader())
                {
                    // Fails the test when the query finds no row.
                    Assert.True(reader.Read());
                    return Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i))).ToArray();
                }
            }
        }

        [Fact]
        public void ShippedDataOpensPaperKind86ItsTemplateAndEachListersEntryFromTheLocalArchive()
        {
            // 013's build writes the design module's data beside the program (009's tools/MakeData).
            var testDir = new DirectoryInfo(Path.GetDirectoryName(typeof(Part009DataTests).Assembly.Location));
            // Four folders up from the test assembly, then the same two folder names under the
            // shell's bin. With the tests in S/tests/bin/Debug/x, the output folder is
            // S/013_BRAVATROShell/bin/Debug/x/AldeTro.
            string output = Path.Combine(testDir.Parent.Parent.Parent.Parent.FullName, "013_BRAVATROShell", "bin", testDir.Parent.Name, testDir.Name, "AldeTro");
            string[] template, image, clipart;
            using (var connection = new SqlCeConnection("Data Source=" + Path.Combine(output, "Data.sdf")))
            {
                connection.Open();
                // An 'en' locale must exist.
                Assert.NotNull(Scalar(connection, "SELECT Id FROM Locales WHERE Name = 'en'"));
                Assert.Equal("cm", Scalar(connection, "SELECT Unit FROM PaperKinds WHERE Id = @kind"));
                // The placement origin of kind 86's zone on a paper of the same kind is stored as
                // the text "0.5,0.5".
                Assert.Equal("0.5,0.5", Scalar(connection, "SELECT zp.Origin FROM Zones z JOIN ZonePlacements zp ON zp.ZoneId = z.Id " +
                    "JOIN Papers p ON p.Id = zp.PaperId AND p.PaperKindId = z.PaperKindId WHERE z.PaperKindId = @kind"));
                // The landscape entry (.pkl) opens the zone turned by its LandscapeRotation (DbPaperKind.GetOrCreateZone).
                Assert.Equal((int)Telranix.AldeTro.Data.Papers.RotateType.Rotate270, Convert.ToInt32(Scalar(connection, "SELECT LandscapeRotation FROM Zones WHERE PaperKindId = @kind")));
                // A template of kind 86 in a category linked to kind 86; its Guid and FileName
                // name the archive entries checked below.
                template = Row(connection, "SELECT t.Guid, t.FileName FROM Templates t JOIN TemplateTemplateCategory tc ON tc.TemplateId = t.Id " +
                    "JOIN PaperKindTemplateCategory pc ON pc.TemplateCategoryId = tc.TemplateCategoryId WHERE pc.PaperKindId = @kind AND t.PaperKindId = @kind");
                // The listers of database://images, cliparts and texts open a top-level folder and list its entries.
                image = Row(connection, "SELECT i.Guid, i.Extension FROM Images i JOIN ImageImageCategory ic ON ic.ImageId = i.Id " +
                    "JOIN ImageCategories c ON c.Id = ic.ImageCategoryId WHERE c.ParentId IS NULL AND i.IsHidden = 0");
                clipart = Row(connection, "SELECT k.Guid, k.Extension FROM Cliparts k JOIN ClipartClipartCategory kc ON kc.ClipartId = k.Id " +
                    "JOIN ClipartCategories c ON c.Id = kc.ClipartCategoryId WHERE c.ParentId IS NULL AND k.IsHidden = 0");
                // A text in a top-level category must have non-empty content.
                Assert.NotEmpty(Row(connection, "SELECT l.Content FROM TextLocales l JOIN TextTextCategory tc ON tc.TextId = l.TextId " +
                    "JOIN TextCategories c ON c.Id = tc.TextCategoryId WHERE c.ParentId IS NULL")[0]);
            }

            // FSTemplate's entry is a zip whose first entry is the template XAML (TemplateConverter.ConvertAsync).
            using (var archive = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(output, "data.zip")))
            {
                // The template's archive entry is itself a zip, so its stream is read again as a
                // zip.
                using (var content = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(archive.GetInputStream(archive.GetEntry("modeles/" + template[0]))))
                {
                    var entry = content.GetNextEntry();
                    var data = new byte[entry.Size];
                    content.Read(data, 0, data.Length);
                    var root = System.Xml.Linq.XDocument.Parse(System.Text.Encoding.UTF8.GetString(data)).Root;
                    // The map file holds one line, the template XAML's own PaperKindId, then
                    // ";86"; Trim drops the trailing line break.
                    string map = File.ReadAllText(Path.Combine(output, "Data", "PaperKindMap.csv")).Trim();
                    Assert.Equal(root.Attribute("PaperKindId").Value + ";86", map);
                }

                // The thumbnails and pictures at the addresses DatabaseFileSystem gives below ContentUrl.
                foreach (var name in new[] { "modeles/thumbs/" + template[1] + "_0.png", "cliparts/" + clipart[0] + ".png" }
                    .Concat(new[] { "_s", "_t", "_m", "" }.Select(size => "images/" + image[0] + size + image[1])))
                    Assert.NotNull(archive.GetEntry(name));
                // FSClipart reads its entry as a XAML Canvas.
                using (var reader = new StreamReader(archive.GetInputStream(archive.GetEntry("cliparts/" + clipart[0] + clipart[1]))))
                    Assert.Equal("Canvas", System.Xml.Linq.XDocument.Parse(reader.ReadToEnd()).Root.Name.LocalName);
            }
        }

        /// <summary>
        /// A work item whose Load ignores its argument and runs Work.
        /// </summary>
        class Item : IDataLoader
        {
            public Action Work;
            public void Load(object o) { Work(); }
        }

        [Fact]
        public void AsyncLoaderRunsItemsInOrderSurvivesAFailureAndDropsClearedItems()
        {
            var loader = new AsyncLoader();
            var ran = new List<int>();
            // gate keeps the first item busy, and started proves it has begun, so the calls that
            // follow happen while the worker is inside it.
            var gate = new ManualResetEvent(false);
            var started = new ManualResetEvent(false);
            var done = new ManualResetEvent(false);

            // The first item waits for the gate, then throws; the loader is expected to go on to
            // later items.
            loader.AddWorkItem(new Item { Work = () => { started.Set(); gate.WaitOne(); throw new InvalidOperationException(); } });
            Assert.True(started.WaitOne(5000));
            loader.AddWorkItem(new Item { Work = () => ran.Add(1) });
            // Item 1 is queued behind the busy first item, so clearing drops it before it runs.
            loader.ClearWorkItem();
            loader.AddWorkItem(new Item { Work = () => ran.Add(2) });
            loader.AddWorkItem(new Item { Work = () => { ran.Add(3); done.Set(); } });
            gate.Set();

            // Item 3 sets done, so waiting up to 5 seconds for it means items 2 and 3 have both
            // run; the list must hold only 2 then 3.
            Assert.True(done.WaitOne(5000));
            Assert.Equal(new[] { 2, 3 }, ran);
        }
    }
}
