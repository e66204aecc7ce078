/*
 * Upgrade step that adds a nullable Folders text column to the FacebookSetting, PicasaSetting and
 * FlickrSetting tables, ignoring each statement's errors.
 */
using System.Data.SqlServerCe;

namespace Telranix.MediaExpert.Browser.Scripts
{
	public sealed class Update9 : UpdateBase
	{
		protected override void Update()
		{
			using (SqlCeConnection connection = CreateConnection())
			{
				using (SqlCeCommand command = connection.CreateCommand())
				{
					command.ExecuteSafe(@"ALTER TABLE [FacebookSetting] ADD COLUMN [Folders] NTEXT NULL");
					command.ExecuteSafe(@"ALTER TABLE [PicasaSetting] ADD COLUMN [Folders] NTEXT NULL");
					command.ExecuteSafe(@"ALTER TABLE [FlickrSetting] ADD COLUMN [Folders] NTEXT NULL");
				}
			}
		}
	}
}
