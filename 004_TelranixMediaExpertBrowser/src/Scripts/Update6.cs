/*
 * Upgrade step that adds an IsMaximized flag, defaulting to false, to AppSetting; any error from
 * the statement is ignored.
 */
using System.Data.SqlServerCe;

namespace Telranix.MediaExpert.Browser.Scripts
{
	public sealed class Update6 : UpdateBase
	{
		protected override void Update()
		{
			using (SqlCeConnection connection = CreateConnection())
			{
				using (SqlCeCommand command = connection.CreateCommand())
				{
					command.ExecuteSafe(@"ALTER TABLE [AppSetting] ADD COLUMN [IsMaximized] BIT NOT NULL DEFAULT 0");
				}
			}
		}
	}
}
