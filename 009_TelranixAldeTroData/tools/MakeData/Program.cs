/*
 * Builds the sample data for the design module from a source folder. A new SQL Server Compact
 * database is created and filled by running the statements of two SQL scripts. Then the templates,
 * images and cliparts it now holds are read back and written as entries of one zip archive. The
 * database must be complete before it is queried, and the queries must end before the archive is
 * written.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.IO.Compression;

namespace Telranix.AldeTro.Data.MakeData
{
    /// <summary>
    /// MakeData &lt;009 src folder&gt; &lt;output folder&gt;: writes the templates database Data.sdf from Data.sql
    /// and Seed.sql, the local archive data.zip holding each template's content (Seed/&lt;FileName&gt;.xml,
    /// zipped) under "modeles/&lt;Guid&gt;" and its thumbnail under "modeles/thumbs/&lt;FileName&gt;_0.png", each
    /// clipart's drawing (Seed/&lt;FileName&gt;&lt;Extension&gt;) under "cliparts/&lt;Guid&gt;&lt;Extension&gt;" and its
    /// thumbnail under "cliparts/&lt;Guid&gt;.png", and each image's four sizes under "images/&lt;Guid&gt;[_s|_t|_m]&lt;Extension&gt;"
    /// (the addresses of DatabaseFileSystem below ContentUrl). Pictures are 009's blank placeholder (Images/blank.png).
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Takes args[0] as the source folder and args[1] as the output folder.
        /// </summary>
        private static int Main(string[] args)
        {
            string source = args[0], output = args[1];
            Directory.CreateDirectory(output);
            string database = Path.Combine(output, "Data.sdf");
            // File.Delete does nothing when the file does not exist, so the database is created
            // new on every run.
            File.Delete(database);
            string connectionString = "Data Source=" + database;
            using (var engine = new SqlCeEngine(connectionString)) engine.CreateDatabase();

            List<string[]> templates, images, cliparts;
            using (var connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                foreach (string script in new[] { "Data.sql", "Seed.sql" })
                {
                    // Each script is cut at every ';' and each piece runs as one statement. Pieces
                    // that are only whitespace, such as the text after the last ';', are skipped.
                    foreach (string statement in File.ReadAllText(Path.Combine(source, script)).Split(';'))
                    {
                        if (statement.Trim().Length == 0) continue;
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = statement;
                            command.ExecuteNonQuery();
                        }
                    }
                }
                // Template rows are [Guid, FileName], image rows [Guid, Extension], and clipart
                // rows [Guid, FileName, Extension].
                templates = Query(connection, "SELECT Guid, FileName FROM Templates");
                images = Query(connection, "SELECT Guid, Extension FROM Images");
                cliparts = Query(connection, "SELECT Guid, FileName, Extension FROM Cliparts");
            }

            // The placeholder is read from the Images folder next to the source folder.
            byte[] blank = File.ReadAllBytes(Path.Combine(source, "..", "Images", "blank.png"));

            string archive = Path.Combine(output, "data.zip");
            File.Delete(archive);
            using (var zip = new ZipArchive(File.Create(archive), ZipArchiveMode.Create))
            {
                foreach (string[] template in templates)
                {
                    using (var content = new MemoryStream())
                    {
                        // The inner archive leaves its stream open and is disposed before ToArray,
                        // because disposing it writes the archive's central directory. Without
                        // that, the copied bytes would not be a complete zip.
                        using (var inner = new ZipArchive(content, ZipArchiveMode.Create, true))
                            Add(inner, "content.xml", File.ReadAllBytes(Path.Combine(source, "Seed", template[1] + ".xml")));
                        Add(zip, "modeles/" + template[0], content.ToArray());
                    }
                    // For example, FileName "card" gives the thumbnail entry
                    // "modeles/thumbs/card_0.png".
                    Add(zip, "modeles/thumbs/" + template[1] + "_0.png", blank);
                }
                // With Extension ".jpg", an image gets four entries: <Guid>_s.jpg, <Guid>_t.jpg,
                // <Guid>_m.jpg and <Guid>.jpg, all with the placeholder bytes.
                foreach (string[] image in images)
                    foreach (string size in new[] { "_s", "_t", "_m", "" })
                        Add(zip, "images/" + image[0] + size + image[1], blank);
                foreach (string[] clipart in cliparts)
                {
                    // The drawing is read from Seed/<FileName><Extension> and stored under the
                    // clipart's Guid with the same extension.
                    Add(zip, "cliparts/" + clipart[0] + clipart[2], File.ReadAllBytes(Path.Combine(source, "Seed", clipart[1] + clipart[2])));
                    Add(zip, "cliparts/" + clipart[0] + ".png", blank);
                }
            }
            return 0;
        }

        /// <summary>
        /// The rows of a query whose first column is a Guid and the others strings.
        /// </summary>
        private static List<string[]> Query(SqlCeConnection connection, string sql)
        {
            var rows = new List<string[]>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new string[reader.FieldCount];
                        // Column 0 is read as a Guid and turned into its string form, which names
                        // the archive entries.
                        row[0] = reader.GetGuid(0).ToString();
                        // The remaining columns are read as strings.
                        for (int i = 1; i < row.Length; i++) row[i] = reader.GetString(i);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        private static void Add(ZipArchive zip, string name, byte[] data)
        {
            // Each call adds a new entry, so adding a name twice gives two entries with the same
            // name.
            using (Stream entry = zip.CreateEntry(name).Open())
                entry.Write(data, 0, data.Length);
        }
    }
}
