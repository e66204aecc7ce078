/*
 * Runs a SQL statement on the given command and ignores any exception it throws.
 */
using System.Data.SqlServerCe;

namespace Telranix.MediaExpert.Browser.Scripts
{
	internal static class UpdateExtensions
	{
		internal static void ExecuteSafe(this SqlCeCommand command, string sql)
		{
			try
			{
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
			catch
			{
			}
		}
	}
}
