// Stand-in for SqlCeCommand, SqlCeParameter and SqlCeParameterCollection of System.Data.SqlServerCe (SQL Server
// Compact): the command runs on SQLite through Microsoft.Data.Sqlite, with the SQL as written.
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeCommand : IDisposable
	{
		private readonly SqlCeConnection _connection;
		private SqliteCommand _inner;

		internal SqlCeCommand(SqlCeConnection connection)
		{
			_connection = connection;
			Parameters = new SqlCeParameterCollection();
		}

		public string CommandText { get; set; }

		public SqlCeParameterCollection Parameters { get; }

		public SqlCeTransaction Transaction { get; set; }

		/// <summary>SQLite compiles the statement when it runs; the parameters may still change until then.</summary>
		public void Prepare()
		{
		}

		public int ExecuteNonQuery()
		{
			return SqlCeException.Run(() => Build().ExecuteNonQuery());
		}

		public SqlCeDataReader ExecuteReader()
		{
			return new SqlCeDataReader(SqlCeException.Run(() => Build().ExecuteReader()));
		}

		/// <summary>The first column of the first row, typed by its declared column type; null when no row.</summary>
		public object ExecuteScalar()
		{
			using (var reader = ExecuteReader())
			{
				return reader.Read() ? reader.GetValue(0) : null;
			}
		}

		/// <summary>
		/// A connection in a transaction runs every command in it, whether or not the command names it: SQLite has
		/// one transaction per connection.
		/// </summary>
		private SqliteCommand Build()
		{
			if (_inner == null) _inner = _connection.Inner.CreateCommand();
			_inner.CommandText = CommandText;
			_inner.Transaction = _connection.Transaction?.Inner;
			_inner.Parameters.Clear();
			foreach (SqlCeParameter parameter in Parameters)
				_inner.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
			return _inner;
		}

		public void Dispose()
		{
			_inner?.Dispose();
		}
	}

	public sealed class SqlCeParameter
	{
		public SqlCeParameter(string parameterName, SqlDbType dbType)
		{
			ParameterName = parameterName;
			SqlDbType = dbType;
		}

		public string ParameterName { get; set; }

		public SqlDbType SqlDbType { get; set; }

		public int Size { get; set; }

		public bool IsNullable { get; set; }

		public object Value { get; set; }
	}

	public sealed class SqlCeParameterCollection : List<SqlCeParameter>
	{
		public SqlCeParameter Add(string parameterName, SqlDbType dbType)
		{
			var parameter = new SqlCeParameter(parameterName, dbType);
			Add(parameter);
			return parameter;
		}

		public SqlCeParameter Add(string parameterName, SqlDbType dbType, int size)
		{
			SqlCeParameter parameter = Add(parameterName, dbType);
			parameter.Size = size;
			return parameter;
		}

		public SqlCeParameter AddWithValue(string parameterName, object value)
		{
			SqlCeParameter parameter = Add(parameterName, SqlDbType.Variant);
			parameter.Value = value;
			return parameter;
		}
	}
}
