/*
 * Upgrade step that adds a ScanPictureLibrary flag, defaulting to false, to AppSetting; any error
 * from the statement is ignored.
 */
using System.Data.SqlServerCe;

namespace Telranix.MediaExpert.Browser.Scripts
{
	public sealed class Update7 : UpdateBase
	{
		protected override void Update()
		{
			using (SqlCeConnection connection = CreateConnection())
			{
				using (SqlCeCommand command = connection.CreateCommand())
				{
					command.ExecuteSafe(@"ALTER TABLE [AppSetting] ADD COLUMN [ScanPictureLibrary] BIT NOT NULL DEFAULT 0");
				}
			}
		}
	}
}
