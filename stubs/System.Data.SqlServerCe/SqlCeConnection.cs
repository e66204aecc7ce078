// Stand-in for SqlCeConnection, SqlCeTransaction and SqlCeEngine of System.Data.SqlServerCe (SQL Server Compact):
// the database file named by "Data Source" is a SQLite file, opened through Microsoft.Data.Sqlite.
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeConnection : IDisposable
	{
		public SqlCeConnection(string connectionString)
		{
			Inner = new SqliteConnection(ToSqlite(connectionString, SqliteOpenMode.ReadWrite));
		}

		internal SqliteConnection Inner { get; }

		internal SqlCeTransaction Transaction { get; set; }

		/// <summary>
		/// Keeps only the file name: the SQL Server Compact keys (Password, Max Database Size, ...) have no SQLite
		/// meaning. A missing file is an error, as with SQL Server Compact; SqlCeEngine.CreateDatabase makes it.
		/// </summary>
		internal static string ToSqlite(string connectionString, SqliteOpenMode mode)
		{
			var ce = new DbConnectionStringBuilder { ConnectionString = connectionString };
			object dataSource;
			if (!ce.TryGetValue("Data Source", out dataSource))
				throw new ArgumentException("The connection string names no Data Source.", "connectionString");
			return new SqliteConnectionStringBuilder { DataSource = (string)dataSource, Mode = mode }.ToString();
		}

		public void Open()
		{
			SqlCeException.Run(() => { Inner.Open(); return 0; });
		}

		public SqlCeCommand CreateCommand()
		{
			return new SqlCeCommand(this);
		}

		public SqlCeTransaction BeginTransaction()
		{
			return Transaction = new SqlCeTransaction(this, SqlCeException.Run(() => Inner.BeginTransaction()));
		}

		public void Dispose()
		{
			Inner.Dispose();
		}
	}

	public sealed class SqlCeTransaction : IDisposable
	{
		private readonly SqlCeConnection _connection;

		internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
		{
			_connection = connection;
			Inner = inner;
		}

		internal SqliteTransaction Inner { get; }

		public void Commit()
		{
			SqlCeException.Run(() => { Inner.Commit(); return 0; });
			End();
		}

		/// <summary>A transaction not committed is rolled back.</summary>
		public void Dispose()
		{
			Inner.Dispose();
			End();
		}

		private void End()
		{
			if (_connection.Transaction == this) _connection.Transaction = null;
		}
	}

	public enum RepairOption
	{
		DeleteCorruptedRows
	}

	public sealed class SqlCeEngine : IDisposable
	{
		private readonly string _connectionString;

		public SqlCeEngine(string connectionString)
		{
			_connectionString = connectionString;
		}

		/// <summary>
		/// Creates the empty database file; an existing file is an error. Its write-ahead log lets readers go on
		/// while another connection writes, as SQL Server Compact does.
		/// </summary>
		public void CreateDatabase()
		{
			string file = new SqliteConnectionStringBuilder(SqlCeConnection.ToSqlite(_connectionString, SqliteOpenMode.ReadWriteCreate)).DataSource;
			if (File.Exists(file))
				throw new SqlCeException("The database file already exists: " + file, 0, null);
			Execute(SqliteOpenMode.ReadWriteCreate, "PRAGMA journal_mode = WAL");
		}

		/// <summary>True when SQLite's integrity check finds the file sound.</summary>
		public bool Verify()
		{
			try
			{
				return "ok".Equals(Execute(SqliteOpenMode.ReadOnly, "PRAGMA integrity_check"));
			}
			catch (SqlCeException)
			{
				return false;
			}
		}

		/// <summary>
		/// SQLite cannot drop single damaged rows: the indexes are rebuilt and the file is written anew, which
		/// keeps what can still be read.
		/// </summary>
		public void Repair(string connectionString, RepairOption options)
		{
			new SqlCeEngine(connectionString ?? _connectionString).Execute(SqliteOpenMode.ReadWrite, "REINDEX; VACUUM");
		}

		/// <summary>A SQLite file has one format, so there is nothing to upgrade; the file must open.</summary>
		public void Upgrade()
		{
			Execute(SqliteOpenMode.ReadWrite, "PRAGMA schema_version");
		}

		private object Execute(SqliteOpenMode mode, string sql)
		{
			return SqlCeException.Run(() =>
			{
				using (var connection = new SqliteConnection(SqlCeConnection.ToSqlite(_connectionString, mode)))
				using (var command = connection.CreateCommand())
				{
					connection.Open();
					command.CommandText = sql;
					return command.ExecuteScalar();
				}
			});
		}

		public void Dispose()
		{
		}
	}
}
