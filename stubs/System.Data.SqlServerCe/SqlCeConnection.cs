// Stand-in for SqlCeConnection, SqlCeTransaction and SqlCeEngine of System.Data.SqlServerCe (SQL Server Compact):
// the database file named by "Data Source" is a SQLite file, opened through Microsoft.Data.Sqlite.
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeConnection : DbConnection
	{
		private string _connectionString;

		public SqlCeConnection()
		{
		}

		public SqlCeConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		internal SqliteConnection Inner { get; private set; }

		internal SqlCeTransaction Transaction { get; set; }

		public override string ConnectionString
		{
			get { return _connectionString; }
			set
			{
				Inner = new SqliteConnection(ToSqlite(value, SqliteOpenMode.ReadWrite));
				_connectionString = value;
			}
		}

		public override string Database { get { return Inner?.Database ?? ""; } }

		public override string DataSource { get { return Inner?.DataSource ?? ""; } }

		public override string ServerVersion { get { return Inner.ServerVersion; } }

		public override ConnectionState State { get { return Inner?.State ?? ConnectionState.Closed; } }

		/// <summary>The factory that Entity Framework asks for this connection's provider services.</summary>
		protected override DbProviderFactory DbProviderFactory { get { return SqlCeProviderFactory.Instance; } }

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

		public override void Open()
		{
			SqlCeException.Run(() => { Inner.Open(); return 0; });
		}

		public override void Close()
		{
			Inner?.Close();
		}

		public override void ChangeDatabase(string databaseName)
		{
			Inner.ChangeDatabase(databaseName);
		}

		public new SqlCeCommand CreateCommand()
		{
			return new SqlCeCommand(this);
		}

		protected override DbCommand CreateDbCommand()
		{
			return CreateCommand();
		}

		public new SqlCeTransaction BeginTransaction()
		{
			return BeginTransaction(IsolationLevel.Unspecified);
		}

		public new SqlCeTransaction BeginTransaction(IsolationLevel isolationLevel)
		{
			return (SqlCeTransaction)BeginDbTransaction(isolationLevel);
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return Transaction = new SqlCeTransaction(this, SqlCeException.Run(() => Inner.BeginTransaction(isolationLevel)));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Inner?.Dispose();
			base.Dispose(disposing);
		}
	}

	public sealed class SqlCeTransaction : DbTransaction
	{
		private readonly SqlCeConnection _connection;

		internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
		{
			_connection = connection;
			Inner = inner;
		}

		internal SqliteTransaction Inner { get; }

		public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }

		protected override DbConnection DbConnection { get { return _connection; } }

		public override void Commit()
		{
			SqlCeException.Run(() => { Inner.Commit(); return 0; });
			End();
		}

		public override void Rollback()
		{
			SqlCeException.Run(() => { Inner.Rollback(); return 0; });
			End();
		}

		/// <summary>A transaction not committed is rolled back.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Inner.Dispose();
				End();
			}
			base.Dispose(disposing);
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
