// Stand-in for SqlCeProviderFactory of System.Data.SqlServerCe (SQL Server Compact) and the Entity Framework provider
// services it serves. The store is SQLite: the SQL for Entity Framework's command trees comes from SQLite's own
// provider (the served System.Data.SQLite.Linq) and runs as a SqlCeCommand on the stand-in's connection.
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeProviderFactory : DbProviderFactory, IServiceProvider
	{
		/// <summary>The instance that DbProviderFactories reads for the invariant name System.Data.SqlServerCe.4.0.</summary>
		public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

		public override DbConnection CreateConnection()
		{
			return new SqlCeConnection();
		}

		/// <summary>Entity Framework asks the factory for its DbProviderServices.</summary>
		public object GetService(Type serviceType)
		{
			return serviceType == typeof(DbProviderServices) ? SqlCeProviderServices.Instance : null;
		}
	}

	internal sealed class SqlCeProviderServices : DbProviderServices
	{
		internal static readonly SqlCeProviderServices Instance = new SqlCeProviderServices();

		private static DbProviderServices Sqlite
		{
			get { return (DbProviderServices)((IServiceProvider)SQLiteFactory.Instance).GetService(typeof(DbProviderServices)); }
		}

		protected override string GetDbProviderManifestToken(DbConnection connection)
		{
			return "4.0";
		}

		/// <summary>
		/// SQLite's manifest, whatever token the SSDL names; its dates are ISO 8601 text, as Microsoft.Data.Sqlite
		/// writes them.
		/// </summary>
		protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
		{
			return Sqlite.GetProviderManifest("ISO8601");
		}

		/// <summary>SQLite's text and parameters for the tree, in a SqlCeCommand.</summary>
		protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
		{
			DbCommand sqlite = Sqlite.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
			var command = new SqlCeCommand { CommandText = sqlite.CommandText, CommandType = sqlite.CommandType };
			foreach (DbParameter parameter in sqlite.Parameters)
				command.Parameters.Add(new SqlCeParameter { ParameterName = parameter.ParameterName, DbType = parameter.DbType, Direction = parameter.Direction, IsNullable = parameter.IsNullable, Size = parameter.Size, Value = parameter.Value });
			return CreateCommandDefinition(command);
		}
	}
}
