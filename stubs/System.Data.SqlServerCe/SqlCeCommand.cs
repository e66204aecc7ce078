// Stand-in for SqlCeCommand, SqlCeParameter and SqlCeParameterCollection of System.Data.SqlServerCe (SQL Server
// Compact): the command runs on SQLite through Microsoft.Data.Sqlite, with the SQL as written.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeCommand : DbCommand, ICloneable
	{
		private SqliteCommand _inner;

		public SqlCeCommand()
		{
			Parameters = new SqlCeParameterCollection();
			CommandTimeout = 30;
		}

		internal SqlCeCommand(SqlCeConnection connection) : this()
		{
			Connection = connection;
		}

		public override string CommandText { get; set; }

		public override int CommandTimeout { get; set; }

		/// <summary>SQLite runs text only; the type is kept as set.</summary>
		public override CommandType CommandType { get; set; }

		public override bool DesignTimeVisible { get; set; }

		public override UpdateRowSource UpdatedRowSource { get; set; }

		public new SqlCeConnection Connection { get; set; }

		public new SqlCeParameterCollection Parameters { get; }

		public new SqlCeTransaction Transaction { get; set; }

		protected override DbConnection DbConnection
		{
			get { return Connection; }
			set { Connection = (SqlCeConnection)value; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return Parameters; }
		}

		protected override DbTransaction DbTransaction
		{
			get { return Transaction; }
			set { Transaction = (SqlCeTransaction)value; }
		}

		/// <summary>SQLite compiles the statement when it runs; the parameters may still change until then.</summary>
		public override void Prepare()
		{
		}

		public override void Cancel()
		{
			_inner?.Cancel();
		}

		protected override DbParameter CreateDbParameter()
		{
			return new SqlCeParameter();
		}

		public override int ExecuteNonQuery()
		{
			return SqlCeException.Run(() => Build().ExecuteNonQuery());
		}

		public new SqlCeDataReader ExecuteReader()
		{
			return (SqlCeDataReader)ExecuteDbDataReader(CommandBehavior.Default);
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			return new SqlCeDataReader(SqlCeException.Run(() => Build().ExecuteReader(behavior)));
		}

		/// <summary>The first column of the first row, typed by its declared column type; null when no row.</summary>
		public override object ExecuteScalar()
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
			// With no Connection set this throws NullReferenceException, whereas SQL Server
			// Compact throws InvalidOperationException for a command whose connection is not set.
			if (_inner == null || _inner.Connection != Connection.Inner)
			{
				_inner?.Dispose();
				_inner = Connection.Inner.CreateCommand();
			}
			_inner.CommandText = CommandText;
			_inner.CommandTimeout = CommandTimeout;
			_inner.Transaction = Connection.Transaction?.Inner;
			_inner.Parameters.Clear();
			foreach (SqlCeParameter parameter in Parameters)
				_inner.Parameters.AddWithValue(parameter.ParameterName, parameter.Value ?? DBNull.Value);
			return _inner;
		}

		/// <summary>A copy with the same text, connection, transaction and copies of the parameters.</summary>
		public object Clone()
		{
			var clone = new SqlCeCommand { CommandText = CommandText, CommandTimeout = CommandTimeout, CommandType = CommandType, Connection = Connection, Transaction = Transaction };
			foreach (SqlCeParameter parameter in Parameters)
				clone.Parameters.Add(new SqlCeParameter(parameter.ParameterName, parameter.SqlDbType) { DbType = parameter.DbType, Direction = parameter.Direction, IsNullable = parameter.IsNullable, Size = parameter.Size, Value = parameter.Value });
			return clone;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _inner?.Dispose();
			base.Dispose(disposing);
		}
	}

	public sealed class SqlCeParameter : DbParameter
	{
		public SqlCeParameter()
		{
		}

		public SqlCeParameter(string parameterName, SqlDbType dbType)
		{
			ParameterName = parameterName;
			SqlDbType = dbType;
		}

		public override string ParameterName { get; set; }

		public SqlDbType SqlDbType { get; set; }

		/// <summary>SQLite takes a value's type from the value, so the type is kept as set.</summary>
		public override DbType DbType { get; set; }

		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

		public override int Size { get; set; }

		public override bool IsNullable { get; set; }

		public override object Value { get; set; }

		public override string SourceColumn { get; set; }

		public override bool SourceColumnNullMapping { get; set; }

		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

		public override void ResetDbType()
		{
			DbType = DbType.String;
		}
	}

	public sealed class SqlCeParameterCollection : DbParameterCollection
	{
		private readonly List<SqlCeParameter> _items = new List<SqlCeParameter>();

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

		public override int Count { get { return _items.Count; } }

		public override object SyncRoot { get { return ((ICollection)_items).SyncRoot; } }

		public override int Add(object value)
		{
			_items.Add((SqlCeParameter)value);
			return _items.Count - 1;
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values) Add(value);
		}

		public override void Clear() { _items.Clear(); }

		public override bool Contains(object value) { return _items.Contains(value as SqlCeParameter); }

		public override bool Contains(string value) { return IndexOf(value) >= 0; }

		public override void CopyTo(Array array, int index) { ((ICollection)_items).CopyTo(array, index); }

		public override IEnumerator GetEnumerator() { return _items.GetEnumerator(); }

		protected override DbParameter GetParameter(int index) { return _items[index]; }

		protected override DbParameter GetParameter(string parameterName) { return _items[IndexOf(parameterName)]; }

		public override int IndexOf(object value) { return _items.IndexOf(value as SqlCeParameter); }

		public override int IndexOf(string parameterName)
		{
			return _items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
		}

		public override void Insert(int index, object value) { _items.Insert(index, (SqlCeParameter)value); }

		public override void Remove(object value) { _items.Remove(value as SqlCeParameter); }

		public override void RemoveAt(int index) { _items.RemoveAt(index); }

		public override void RemoveAt(string parameterName) { _items.RemoveAt(IndexOf(parameterName)); }

		protected override void SetParameter(int index, DbParameter value) { _items[index] = (SqlCeParameter)value; }

		protected override void SetParameter(string parameterName, DbParameter value) { _items[IndexOf(parameterName)] = (SqlCeParameter)value; }
	}
}
