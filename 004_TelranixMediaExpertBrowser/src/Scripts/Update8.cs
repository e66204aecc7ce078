/*
 * Upgrade step that removes a Source of DriveType 11 with its media elements and thumbnails, then
 * drops the SendPhotosSetting table.
 */
using System;
using System.Data.SqlServerCe;
using Telranix.MediaExpert.Browser.Indexing;

namespace Telranix.MediaExpert.Browser.Scripts
{
	public sealed class Update8 : UpdateBase
	{
		protected override void Update()
		{
			using (SqlCeConnection connection = CreateConnection())
			{
				using (SqlCeCommand command = connection.CreateCommand())
				{
					command.CommandText = @"SELECT [id] FROM [Source] WHERE [DriveType] = 11";
					object temp = command.ExecuteScalar();
					// ExecuteScalar yields only the first matching id; if there is none, or it is
					// not a Guid, nothing is deleted.
					if (temp is Guid)
					{
						Guid id = (Guid)temp;
						command.Parameters.AddWithValue("id", id);
						command.ExecuteSafe(@"DELETE FROM [MediaElement] WHERE [SourceId]=@id");
						command.ExecuteSafe(@"DELETE FROM [Source] WHERE [id]=@id");
						// The id parameter is cleared before the DROP TABLE statement, and a
						// failure while deleting thumbnails is ignored.
						command.Parameters.Clear();
						try
						{
							ThumbnailDatabase.DeleteThumbnails(id);
						}
						catch { }
					}
					command.ExecuteSafe(@"DROP TABLE [SendPhotosSetting]");
				}
			}
		}
	}
}
