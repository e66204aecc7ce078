/*
 * Upgrades the database with step 5 through a fixed series of schema statements on one connection.
 * Each statement runs through ExecuteSafe, so a failing statement is skipped and the rest still
 * run. The order matters: nulls are filled before a column becomes NOT NULL, old values are copied
 * before their column is dropped, and KeywordData exists before ConvertKeywords moves the text
 * keyword lists into it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;

namespace Telranix.MediaExpert.Browser.Scripts
{
	public sealed class Update5 : UpdateBase
	{
		/// <summary>
		/// Set by Update and reused by ConvertKeywords, which runs on the same open connection.
		/// </summary>
		private SqlCeCommand _command;
		private SqlCeConnection _connection;
		/// <summary>
		/// Set only when every row was converted; it decides whether the old Keywords column may be
		/// dropped.
		/// </summary>
		private bool _keywordsConverted;

		private void ConvertKeywords()
		{
			try
			{
				// Reuses the shared command for the read, while a second command on the same
				// connection writes the rows.
				_command.CommandText = @"SELECT [id],[Keywords] FROM [MediaElement] WHERE [Keywords] IS NOT NULL";
				using (SqlCeCommand updateCommand = _connection.CreateCommand())
				{

					using (SqlCeDataReader mediaElementReader = _command.ExecuteReader())
					{
						// One buffer is reused for all rows and emptied after each row's bytes are
						// taken.
						MemoryStream stream = new MemoryStream();
						BinaryWriter writer = new BinaryWriter(stream);
						char[] sc = new char[] { ',' };
						SqlCeParameter pKeywordData = updateCommand.Parameters.Add("KeywordData", SqlDbType.VarBinary, 4000);
						SqlCeParameter pid = updateCommand.Parameters.Add("Id", SqlDbType.BigInt);
						List<long> keywords = new List<long>();
						updateCommand.CommandText = @"UPDATE [MediaElement] SET [KeywordData] = @KeywordData, [Keywords] = null WHERE [Id] = @Id";
						updateCommand.Prepare();

						while (mediaElementReader.Read())
						{
							pid.Value = mediaElementReader.GetInt64(0);
							// Pieces that do not parse as a long, such as blanks, are skipped.
							foreach (string str in mediaElementReader.GetString(1).Split(sc))
							{
								long keyword;
								if (long.TryParse(str, out keyword))
								{
									keywords.Add(keyword);
								}
							}
							// A row with no valid id gets NULL KeywordData, and its Keywords text
							// is cleared as well.
							if (keywords.Count == 0)
							{
								pKeywordData.Value = DBNull.Value;
							}
							else
							{
								// Blob layout is an Int32 count followed by each id as an Int64,
								// little-endian as BinaryWriter writes. Example: '3,8' gives 4 +
								// 2×8 = 20 bytes.
								writer.Write(keywords.Count);
								for (int j = 0; j < keywords.Count; j++)
								{
									writer.Write(keywords[j]);
								}
								writer.Flush();
								keywords.Clear();
								pKeywordData.Value = stream.ToArray();
								stream.SetLength(0);
							}
							updateCommand.ExecuteNonQuery();
						}
					}
				}
				// Any exception leaves this false, so the Keywords column stays; rows updated
				// before the error keep their new data.
				_keywordsConverted = true;
			}
			catch
			{
			}
		}

		protected override void Update()
		{
			using (SqlCeConnection connection = _connection = CreateConnection())
			{
				using (SqlCeCommand command = _command = _connection.CreateCommand())
				{
					command.ExecuteSafe(@"ALTER TABLE [Keyword] DROP COLUMN [IsDeleted]");
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] DROP COLUMN [IsFileReadOnly]");
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] DROP COLUMN [IsPreviewThumbnail]");
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] DROP COLUMN [IsNeedWritebackToSource]");
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] ADD COLUMN [PersonData] VARBINARY(4000) NULL");
					// The new column defaults to 0, and the next statement marks all existing rows
					// as done.
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] ADD COLUMN [InspectMetadataDone] BIT NOT NULL DEFAULT 0");
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] ADD COLUMN [PersonRecognitionDone] BIT NOT NULL DEFAULT 0");
					command.ExecuteSafe(@"UPDATE [MediaElement] SET [InspectMetadataDone]=1");
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] ADD COLUMN [Writeback] BIT NOT NULL DEFAULT 0");
					// Writeback takes the old flag's value before IsMetadataWriteBack is dropped.
					command.ExecuteSafe(@"UPDATE [MediaElement] SET [Writeback] = [IsMetadataWriteBack]");
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] DROP COLUMN [IsMetadataWriteBack]");
					// NULL timestamps become 0 first, so the NOT NULL change can succeed.
					command.ExecuteSafe(@"UPDATE [MediaElement] SET [INSPECTTIMESTAMP] = 0 WHERE [INSPECTTIMESTAMP] IS NULL");
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] ALTER COLUMN [INSPECTTIMESTAMP] BIGINT NOT NULL");
					// A missing DateTaken takes the earlier of the file's create and modified
					// times; both statements must run before the column becomes NOT NULL.
					command.ExecuteSafe(@"UPDATE [MediaElement] SET [DATETAKEN] = [FileCreateTime] WHERE [DATETAKEN] IS NULL AND [FileCreateTime] <= [FileModifiedTime]");
					command.ExecuteSafe(@"UPDATE [MediaElement] SET [DATETAKEN] = [FileModifiedTime] WHERE [DATETAKEN] IS NULL AND [FileModifiedTime] < [FileCreateTime]");
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] ALTER COLUMN [DATETAKEN] BIGINT NOT NULL");
					command.ExecuteSafe(@"ALTER TABLE [MediaElement] ADD COLUMN [KeywordData] VARBINARY(4000) NULL");
					ConvertKeywords();
					if (_keywordsConverted)
					{
						command.ExecuteSafe(@"ALTER TABLE [MediaElement] DROP COLUMN [Keywords]");
					}
					command.ExecuteSafe(@"CREATE TABLE [PersonTag] ([Id] BIGINT NOT NULL, [Name] NVARCHAR(4000) NOT NULL)");
					command.ExecuteSafe(@"ALTER TABLE [PersonTag] ADD CONSTRAINT [PK_PersonTag] PRIMARY KEY ([Id])");
					command.ExecuteSafe(@"CREATE UNIQUE INDEX [UQ__PersonTag__00000000000004D4] ON [PersonTag] ([Id] ASC)");
				}
			}
		}
	}
}
