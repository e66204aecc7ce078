/*
 * Upgrade step that deletes stored filters whose names equal any of six resource strings: last 30
 * days, last 90 days, last week, today, recently modified and top rated.
 */
using System.Data.SqlServerCe;
using Telranix.MediaExpert.Browser.Properties;

namespace Telranix.MediaExpert.Browser.Scripts
{
	public sealed class Update4 : UpdateBase
	{
		private void CleanFilters()
		{
			using (SqlCeConnection connection = CreateConnection())
			{
				using (SqlCeCommand command = connection.CreateCommand())
				{
					// A single parameterized IN list removes every Filter row whose Name equals
					// one of the six values; rows with other names are kept.
					command.CommandText = @"DELETE FROM [Filter] WHERE ([Name] IN (@Name1, @Name2, @Name3, @Name4, @Name5, @Name6))";
					SqlCeParameter name1 = command.Parameters.Add("Name1", System.Data.SqlDbType.NVarChar, 1000);
					name1.Value = Resources.Last30Days;
					SqlCeParameter name2 = command.Parameters.Add("Name2", System.Data.SqlDbType.NVarChar, 1000);
					name2.Value = Resources.Last90Days;
					SqlCeParameter name3 = command.Parameters.Add("Name3", System.Data.SqlDbType.NVarChar, 1000);
					name3.Value = Resources.LastWeek;
					SqlCeParameter name4 = command.Parameters.Add("Name4", System.Data.SqlDbType.NVarChar, 1000);
					name4.Value = Resources.Today;
					SqlCeParameter name5 = command.Parameters.Add("Name5", System.Data.SqlDbType.NVarChar, 1000);
					name5.Value = Resources.RecentlyModified;
					SqlCeParameter name6 = command.Parameters.Add("Name6", System.Data.SqlDbType.NVarChar, 1000);
					name6.Value = Resources.TopRated;
					command.ExecuteNonQuery();
				}
			}
		}

		protected override void Update()
		{
			CleanFilters();
		}
	}
}
