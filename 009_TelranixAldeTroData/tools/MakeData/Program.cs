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
    /// zipped) under "modeles/&lt;Guid&gt;".
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string source = args[0], output = args[1];
            Directory.CreateDirectory(output);
            string database = Path.Combine(output, "Data.sdf");
            File.Delete(database);
            string connectionString = "Data Source=" + database;
            using (var engine = new SqlCeEngine(connectionString)) engine.CreateDatabase();

            var templates = new List<string[]>();
            using (var connection = new SqlCeConnection(connectionString))
            {
                connection.Open();
                foreach (string script in new[] { "Data.sql", "Seed.sql" })
                {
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
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT Guid, FileName FROM Templates";
                    using (var reader = command.ExecuteReader())
                        while (reader.Read()) templates.Add(new[] { reader.GetGuid(0).ToString(), reader.GetString(1) });
                }
            }

            string archive = Path.Combine(output, "data.zip");
            File.Delete(archive);
            using (var zip = new ZipArchive(File.Create(archive), ZipArchiveMode.Create))
            {
                foreach (string[] template in templates)
                {
                    using (var content = new MemoryStream())
                    {
                        using (var inner = new ZipArchive(content, ZipArchiveMode.Create, true))
                        using (Stream entry = inner.CreateEntry("content.xml").Open())
                        {
                            byte[] xml = File.ReadAllBytes(Path.Combine(source, "Seed", template[1] + ".xml"));
                            entry.Write(xml, 0, xml.Length);
                        }
                        using (Stream entry = zip.CreateEntry("modeles/" + template[0]).Open())
                            content.WriteTo(entry);
                    }
                }
            }
            return 0;
        }
    }
}
