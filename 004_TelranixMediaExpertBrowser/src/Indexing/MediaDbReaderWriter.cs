/*
 * Loads and stores media records in the MediaElement table of a SQL Server Compact database, over
 * one connection held open for the object's lifetime. Select streams the rows of one source as
 * Media objects, filling the core fields here and handing the same row to the keyword and person
 * tag readers. Update picks one of two prepared MediaDbUpdater commands by the item's database
 * state, fills every parameter, lets the tag writers add theirs, runs it and marks the item as
 * inserted. Delete removes the row only for an item already inserted. Columns are read by
 * MediaDbColumn ordinal, and times are kept as UTC ticks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;

namespace Telranix.MediaExpert.Browser.Indexing
{
    #region Class: MediaDbReaderWriter

    /// <summary>
    /// Prepared commands and one StringBuilder are reused across calls, so a parameter keeps the
    /// value of the previous call until it is assigned again.
    /// </summary>
    internal sealed class MediaDbReaderWriter : IDisposable
    {
        #region Static/Const fields

        /// <summary>
        /// Typed as object so that string ?? DbNull compiles; a string and DBNull share no
        /// conversion, but both convert to object.
        /// </summary>
        private static readonly object DbNull = DBNull.Value;

        #endregion
        #region Instance fields

        private readonly SqlCeConnection _connection;
        private readonly SqlCeCommand _deleteCommand;
        private readonly SqlCeParameter _deleteIdParam;
        private readonly MediaDbUpdater _inserter;
        private readonly KeywordTagService.DbReaderWriter _keywordDbReaderWriter;
        private readonly PersonTagService.DbReaderWriter _personDbReaderWriter;
        private readonly StringBuilder _stringBuilder;
        private readonly MediaDbUpdater _updater;

        #endregion
        #region Constructors/Destructors

        internal MediaDbReaderWriter()
        {
            // Opened here and left open until Dispose; Select's reader and every prepared command
            // run on this connection.
            _connection = Database.CreateConnection();
            _connection.Open();

            _deleteCommand = _connection.CreateCommand();
            _deleteCommand.CommandText = "DELETE FROM [MediaElement] WHERE [id] = @id";

            // The only parameter of the delete statement; Delete changes its value and reruns the
            // same prepared command.
            _deleteIdParam = _deleteCommand.Parameters.Add("id", SqlDbType.BigInt);
            
            _deleteCommand.Prepare();

            // Both updaters share the connection and declare the same parameter set, so
            // SaveMetadata and the tag writers can fill either one.
            _inserter = new MediaDbUpdater(_connection, MediaDbUpdater.InsertSql);
            _updater = new MediaDbUpdater(_connection, MediaDbUpdater.UpdateSql);

            // Scratch buffer for SerializeFilepath, emptied after each use.
            _stringBuilder = new StringBuilder();

            // Both tag services supply an object that reads its data from the same row as
            // LoadMetadata and writes into the same updater as SaveMetadata.
            _keywordDbReaderWriter = KeywordTagService.Current.CreateDbReaderWriter();
            _personDbReaderWriter = PersonTagService.Current.CreateDbReaderWriter();
        }

        #endregion
        #region Methods: Internal

        /// <summary>
        /// Runs the SQL DELETE only when the item has a row, that is when its state is Inserted;
        /// either way the item ends up marked Deleted, so a later Update on it picks the INSERT
        /// command.
        /// </summary>
        internal void Delete(Media media)
        {
            if (media.DatabaseData.State == MediaDbState.Inserted)
            {
                _deleteIdParam.Value = media.Id;
                _deleteCommand.ExecuteNonQuery();
            }

            media.DatabaseData.State = MediaDbState.Deleted;
        }

        /// <summary>
        /// Reverses SerializeFilepath: NULL gives null, "a;b" gives { "a", "b" }, and a value
        /// without ';' gives a one-element array.
        /// </summary>
        private static string[] DeserializeFilepath(SqlCeDataReader reader)
        {
            var value = reader.GetString(MediaDbColumn.Filepath);

            return value != null ? value.Split(';') : null;
        }

        /// <summary>
        /// The updaters and the delete command are disposed before the connection they run on.
        /// </summary>
        public void Dispose()
        {
            _inserter.Dispose();
            _updater.Dispose();

            _deleteCommand.Dispose();
            _connection.Dispose();
        }

        /// <summary>
        /// Copies the core columns of the current row onto the media item, mapping NULL strings to
        /// null through the GetString extension.
        /// </summary>
        private static void LoadMetadata(Media media, SqlCeDataReader reader)
        {
            media.ApplicationName = reader.GetString(MediaDbColumn.ApplicationName);
            media.CameraManufacturer = reader.GetString(MediaDbColumn.CameraManufacturer);
            media.CameraModel = reader.GetString(MediaDbColumn.CameraModel);
            media.Comment = reader.GetString(MediaDbColumn.Comment);
            media.Copyright = reader.GetString(MediaDbColumn.Copyright);
            // Times are stored as UTC ticks; the ticks are read back as a UTC DateTime and turned
            // into local time, the reverse of SaveMetadata.
            media.Created = new DateTime(reader.GetInt64(MediaDbColumn.FileCreateTime), DateTimeKind.Utc).ToLocalTime();
            // Marks the item as having a row, so that Update on it chooses the UPDATE command
            // rather than INSERT.
            media.DatabaseData.State = MediaDbState.Inserted;
            media.DateTaken = new DateTime(reader.GetInt64(MediaDbColumn.DateTaken), DateTimeKind.Utc).ToLocalTime();
            media.Filename = reader.GetString(MediaDbColumn.Filename);
            media.Filepath = DeserializeFilepath(reader);
            media.FileSize = reader.GetInt64(MediaDbColumn.FileSize);
            media.InspectData.MetadataDone = reader.GetBoolean(MediaDbColumn.InspectMetadataDone);
            media.InspectData.PersonRecognitionDone = reader.GetBoolean(MediaDbColumn.PersonRecognitionDone);
            media.InspectData.TimeStamp = new DateTime(reader.GetInt64(MediaDbColumn.InspectTimestamp), DateTimeKind.Utc).ToLocalTime();
            // The Bit column becomes 1 or 0 in an integer field; SaveMetadata writes that integer
            // back to the Bit parameter.
            media.InspectData.Writeback = reader.GetBoolean(MediaDbColumn.Writeback) ? 1 : 0;
            media.Modified = new DateTime(reader.GetInt64(MediaDbColumn.FileModifiedTime), DateTimeKind.Utc).ToLocalTime();
            media.PixelHeight = reader.GetInt32(MediaDbColumn.PixelHeight);
            media.PixelWidth = reader.GetInt32(MediaDbColumn.PixelWidth);
            media.Rating = reader.GetInt32(MediaDbColumn.Rating);
            media.Subject = reader.GetString(MediaDbColumn.Subject);
            media.ThumbnailData.HasThumbnail = reader.GetBoolean(MediaDbColumn.HasThumbnail);
            media.Title = reader.GetString(MediaDbColumn.Title);
        }

        /// <summary>
        /// Runs lazily as an iterator: the query starts only when enumeration begins, and the
        /// command and reader stay open until enumeration ends or the enumerator is disposed.
        /// </summary>
        internal IEnumerable<Media> Select(MediaSource mediaSource)
        {
            using (var command = _connection.CreateCommand())
            {
                // MediaDbColumn values are used as ordinals into this list, so the order of the
                // columns here must match the enum exactly.
                command.CommandText = "SELECT [ApplicationName],[CameraManufacturer],[CameraModel],[Comment],[Copyright],[DateTaken],[FileCreateTime],[FileModifiedTime],[Filename],[Filepath],[FileSize],[HasThumbnail],[Id],[InspectMetadataDone],[InspectTimestamp],[KeywordData],[PersonData],[PersonRecognitionDone],[PixelHeight],[PixelWidth],[Rating],[SourceId],[Subject],[Title],[Writeback],[Uri] FROM [MediaElement] WHERE [SourceId]=@sourceId";
                command.Parameters.AddWithValue("sourceId", mediaSource.Source.Id);

                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        // Id, source and Uri go to the constructor; every other field is set
                        // afterwards from the same row.
                        var media = new Media(reader.GetInt64(MediaDbColumn.Id), mediaSource, reader.GetString(MediaDbColumn.Uri));

                        LoadMetadata(media, reader);
                        // The tag readers run after the core fields and read from the same row
                        // position.
                        _keywordDbReaderWriter.Read(media, reader);
                        _personDbReaderWriter.Read(media, reader);

                        yield return media;
                    }
            }
        }

        /// <summary>
        /// Writes the item's whole state in one statement, inserting or updating by its current
        /// state, and leaves it marked Inserted.
        /// </summary>
        internal void Update(Media media)
        {
            // An item loaded by Select or already saved is Inserted and gets the UPDATE; a new or
            // Deleted item gets the INSERT.
            var updater = media.DatabaseData.State == MediaDbState.Inserted ? _updater : _inserter;

            SaveMetadata(media, updater);
            _keywordDbReaderWriter.Write(media, updater);
            _personDbReaderWriter.Write(media, updater);

            // Runs only after SaveMetadata and both tag writers have set their parameters, so one
            // statement carries all columns.
            updater.Execute();

            // Once written, later Update calls on this item use the UPDATE command.
            media.DatabaseData.State = MediaDbState.Inserted;
        }

        /// <summary>
        /// Assigns every core parameter on each call, because the prepared command keeps the
        /// previous item's values otherwise.
        /// </summary>
        private void SaveMetadata(Media media, MediaDbUpdater updater)
        {
            // A parameter needs DBNull rather than null to write SQL NULL, hence the fallback for
            // each nullable string.
            updater.ApplicationName.Value = media.ApplicationName ?? DbNull;
            updater.CameraManufacturer.Value = media.CameraManufacturer ?? DbNull;
            updater.CameraModel.Value = media.CameraModel ?? DbNull;
            updater.Comment.Value = media.Comment ?? DbNull;
            updater.Copyright.Value = media.Copyright ?? DbNull;
            // Local times become UTC ticks, the form LoadMetadata converts back.
            updater.DateTaken.Value = media.DateTaken.ToUniversalTime().Ticks;
            updater.FileCreateTime.Value = media.Created.ToUniversalTime().Ticks;
            updater.FileModifiedTime.Value = media.Modified.ToUniversalTime().Ticks;
            updater.Filename.Value = media.Filename ?? DbNull;
            updater.Filepath.Value = SerializeFilepath(media.Filepath);
            updater.FileSize.Value = media.FileSize;
            updater.HasThumbnail.Value = media.ThumbnailData.HasThumbnail;
            // The INSERT stores this as the row's id; the UPDATE uses it only to pick the row.
            updater.Id.Value = media.Id;
            updater.InspectMetadataDone.Value = media.InspectData.MetadataDone;
            updater.InspectTimestamp.Value = media.InspectData.TimeStamp.ToUniversalTime().Ticks;
            updater.PersonRecognitionDone.Value = media.InspectData.PersonRecognitionDone;
            updater.PixelHeight.Value = media.PixelHeight;
            updater.PixelWidth.Value = media.PixelWidth;
            updater.Rating.Value = media.Rating;
            updater.SourceId.Value = media.MediaSource.Source.Id;
            updater.Subject.Value = media.Subject ?? DbNull;
            updater.Title.Value = media.Title ?? DbNull;
            updater.Uri.Value = media.Uri;
            updater.Writeback.Value = media.InspectData.Writeback;
        }

        /// <summary>
        /// Packs the path parts into one column value: null or empty gives DBNull, one part is
        /// stored as it is, and more parts are joined with ';'.
        /// </summary>
        private object SerializeFilepath(string[] filepath)
        {
            if (filepath == null || filepath.Length == 0)
                return DbNull;

            if (filepath.Length == 1)
                return filepath[0];

            for (var i = 0; i < filepath.Length; i++)
            {
                _stringBuilder.Append(filepath[i]);
                _stringBuilder.Append(';');
            }

            // For { "a", "b", "c" } the builder holds "a;b;c;", and dropping the last character
            // yields "a;b;c".
            var result = _stringBuilder.ToString(0, _stringBuilder.Length - 1);

            // Empties the shared builder so the next call starts from nothing.
            _stringBuilder.Length = 0;

            return result;
        }

        #endregion
    }

    #endregion
    #region Class: MediaDbUpdater

    /// <summary>
    /// Wraps one prepared command with one typed parameter per MediaElement column, exposed as
    /// fields for callers to fill before Execute.
    /// </summary>
    internal sealed class MediaDbUpdater : IDisposable
    {
        #region Static/Const fields

        /// <summary>
        /// Both statements use the same 26 parameter names, which is why one constructor serves
        /// both; the insert supplies the id explicitly.
        /// </summary>
        internal const string InsertSql = "INSERT INTO [MediaElement]([applicationName],[cameraManufacturer],[cameraModel],[comment],[copyright],[dateTaken],[fileCreateTime],[fileModifiedTime],[filename],[filePath],[fileSize],[hasThumbnail],[id],[inspectMetadataDone],[inspectTimestamp],[keywordData],[personData],[personRecognitionDone],[pixelHeight],[pixelWidth],[rating],[sourceId],[subject],[title],[uri],[writeback])VALUES(@applicationName,@cameraManufacturer,@cameraModel,@comment,@copyright,@dateTaken,@fileCreateTime,@fileModifiedTime,@filename,@Filepath,@fileSize,@hasThumbnail,@id,@inspectMetadataDone,@inspectTimestamp,@keywordData,@personData,@personRecognitionDone,@pixelHeight,@pixelWidth,@rating,@sourceId,@subject,@title,@uri,@writeback)";
        /// <summary>
        /// Sets every column except id, which only selects the row to change.
        /// </summary>
        internal const string UpdateSql = "UPDATE [MediaElement] SET [applicationName]=@applicationName,[cameraManufacturer]=@cameraManufacturer,[cameraModel]=@cameraModel,[comment]=@comment,[copyright]=@copyright,[dateTaken]=@dateTaken,[fileCreateTime]=@fileCreateTime,[fileModifiedTime]=@fileModifiedTime,[filename]=@filename,[filePath]=@Filepath,[fileSize]=@fileSize,[hasThumbnail]=@hasThumbnail,[inspectMetadataDone]=@inspectMetadataDone,[inspectTimestamp]=@inspectTimestamp,[keywordData]=@keywordData,[personData]=@personData,[personRecognitionDone]=@personRecognitionDone,[pixelHeight]=@pixelHeight,[pixelWidth]=@pixelWidth,[rating]=@rating,[sourceId]=@sourceId,[subject]=@subject,[title]=@title,[uri]=@uri,[writeback]=@writeback WHERE [id] = @id";

        #endregion
        #region Instance fields

        private readonly SqlCeCommand _command;
        internal readonly SqlCeParameter ApplicationName;
        internal readonly SqlCeParameter CameraManufacturer;
        internal readonly SqlCeParameter CameraModel;
        internal readonly SqlCeParameter Comment;
        internal readonly SqlCeParameter Copyright;
        internal readonly SqlCeParameter DateTaken;
        internal readonly SqlCeParameter FileCreateTime;
        internal readonly SqlCeParameter FileModifiedTime;
        internal readonly SqlCeParameter Filename;
        internal readonly SqlCeParameter Filepath;
        internal readonly SqlCeParameter FileSize;
        internal readonly SqlCeParameter HasThumbnail;
        internal readonly SqlCeParameter Id;
        internal readonly SqlCeParameter InspectMetadataDone;
        internal readonly SqlCeParameter InspectTimestamp;
        internal readonly SqlCeParameter KeywordData;
        internal readonly SqlCeParameter PersonData;
        internal readonly SqlCeParameter PersonRecognitionDone;
        internal readonly SqlCeParameter PixelHeight;
        internal readonly SqlCeParameter PixelWidth;
        internal readonly SqlCeParameter Rating;
        internal readonly SqlCeParameter SourceId;
        internal readonly SqlCeParameter Subject;
        internal readonly SqlCeParameter Title;
        internal readonly SqlCeParameter Writeback;
        internal readonly SqlCeParameter Uri;

        #endregion
        #region Constructors/Destructors

        /// <summary>
        /// The command text must use exactly the parameter names added here; each one gets a SQL
        /// type before the command is prepared once.
        /// </summary>
        internal MediaDbUpdater(SqlCeConnection connection, string commandText)
        {
            _command = connection.CreateCommand();
            _command.CommandText = commandText;

            var parameters = _command.Parameters;
            ApplicationName = parameters.Add("applicationName", SqlDbType.NText);
            CameraManufacturer = parameters.Add("cameraManufacturer", SqlDbType.NText);
            CameraModel = parameters.Add("cameraModel", SqlDbType.NText);
            Comment = parameters.Add("comment", SqlDbType.NText);
            Copyright = parameters.Add("copyright", SqlDbType.NText);
            DateTaken = parameters.Add("dateTaken", SqlDbType.BigInt);
            FileCreateTime = parameters.Add("fileCreateTime", SqlDbType.BigInt);
            FileModifiedTime = parameters.Add("fileModifiedTime", SqlDbType.BigInt);
            // Declared lengths: 1024 characters for the file name, 4000 for the path and Uri, and
            // 4000 bytes for the keyword and person data.
            Filename = parameters.Add("filename", SqlDbType.NVarChar, 1024);
            Filepath = parameters.Add("Filepath", SqlDbType.NVarChar, 4000);
            FileSize = parameters.Add("fileSize", SqlDbType.BigInt);
            HasThumbnail = parameters.Add("hasThumbnail", SqlDbType.Bit);
            Id = parameters.Add("id", SqlDbType.BigInt);
            InspectMetadataDone = parameters.Add("inspectMetadataDone", SqlDbType.Bit);
            InspectTimestamp = parameters.Add("inspectTimestamp", SqlDbType.BigInt);
            KeywordData = parameters.Add("keywordData", SqlDbType.VarBinary, 4000);
            PersonData = parameters.Add("personData", SqlDbType.VarBinary, 4000);
            PersonRecognitionDone = parameters.Add("personRecognitionDone", SqlDbType.Bit);
            PixelHeight = parameters.Add("pixelHeight", SqlDbType.Int);
            PixelWidth = parameters.Add("pixelWidth", SqlDbType.Int);
            Rating = parameters.Add("rating", SqlDbType.Int);
            SourceId = parameters.Add("sourceId", SqlDbType.UniqueIdentifier);
            Subject = parameters.Add("subject", SqlDbType.NText);
            Title = parameters.Add("title", SqlDbType.NText);
            Writeback = parameters.Add("writeback", SqlDbType.Bit);
            Uri = parameters.Add("uri", SqlDbType.NVarChar, 4000);

            _command.Prepare();
        }

        #endregion
        #region Methods: Public

        public void Dispose()
        {
            _command.Dispose();
        }

        #endregion
        #region Methods: Internal

        /// <summary>
        /// Runs the prepared statement with whatever values the parameter fields currently hold.
        /// </summary>
        internal void Execute()
        {
            _command.ExecuteNonQuery();
        }

        #endregion
    }

    #endregion
    #region Class: MediaDbExtensions

    internal static class MediaDbExtensions
    {
        #region Methods: Internal

        /// <summary>
        /// Each helper casts the MediaDbColumn value to the ordinal it stands for; the non-string
        /// helpers do no null check, so their columns must not be NULL.
        /// </summary>
        internal static bool GetBoolean(this SqlCeDataReader reader, MediaDbColumn col)
        {
            return reader.GetBoolean((int)col);
        }

        internal static int GetInt32(this SqlCeDataReader reader, MediaDbColumn col)
        {
            return reader.GetInt32((int)col);
        }

        internal static long GetInt64(this SqlCeDataReader reader, MediaDbColumn col)
        {
            return reader.GetInt64((int)col);
        }

        /// <summary>
        /// Maps NULL to null, so LoadMetadata can assign directly into string properties.
        /// </summary>
        internal static string GetString(this SqlCeDataReader reader, MediaDbColumn col)
        {
            var ordinal = (int)col;

            return reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
        }

        #endregion
    }

    #endregion
}
