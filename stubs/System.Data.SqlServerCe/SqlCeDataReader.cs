// Stand-in for SqlCeDataReader and SqlCeException of System.Data.SqlServerCe (SQL Server Compact), reading rows
// of SQLite through Microsoft.Data.Sqlite.
using System.Collections;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeDataReader : DbDataReader
	{
		private readonly SqliteDataReader _reader;

		internal SqlCeDataReader(SqliteDataReader reader)
		{
			_reader = reader;
		}

		public override bool Read()
		{
			return SqlCeException.Run(() => _reader.Read());
		}

		public override bool NextResult()
		{
			return SqlCeException.Run(() => _reader.NextResult());
		}

		public override int Depth { get { return _reader.Depth; } }

		public override int FieldCount { get { return _reader.FieldCount; } }

		public override bool HasRows { get { return _reader.HasRows; } }

		public override bool IsClosed { get { return _reader.IsClosed; } }

		public override int RecordsAffected { get { return _reader.RecordsAffected; } }

		public override object this[int ordinal] { get { return GetValue(ordinal); } }

		public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

		public override string GetName(int ordinal) { return _reader.GetName(ordinal); }

		public override int GetOrdinal(string name) { return _reader.GetOrdinal(name); }

		public override string GetDataTypeName(int ordinal) { return _reader.GetDataTypeName(ordinal); }

		public override Type GetFieldType(int ordinal) { return _reader.GetFieldType(ordinal); }

		public override bool IsDBNull(int ordinal) { return _reader.IsDBNull(ordinal); }

		public override bool GetBoolean(int ordinal) { return _reader.GetBoolean(ordinal); }

		public override byte GetByte(int ordinal) { return _reader.GetByte(ordinal); }

		public override char GetChar(int ordinal) { return _reader.GetChar(ordinal); }

		public override DateTime GetDateTime(int ordinal) { return _reader.GetDateTime(ordinal); }

		public override decimal GetDecimal(int ordinal) { return _reader.GetDecimal(ordinal); }

		public override double GetDouble(int ordinal) { return _reader.GetDouble(ordinal); }

		public override float GetFloat(int ordinal) { return _reader.GetFloat(ordinal); }

		public override Guid GetGuid(int ordinal) { return _reader.GetGuid(ordinal); }

		public override short GetInt16(int ordinal) { return _reader.GetInt16(ordinal); }

		public override int GetInt32(int ordinal) { return _reader.GetInt32(ordinal); }

		public override long GetInt64(int ordinal) { return _reader.GetInt64(ordinal); }

		public override string GetString(int ordinal) { return _reader.GetString(ordinal); }

		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
		{
			return _reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		public override int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++) values[i] = GetValue(i);
			return count;
		}

		public override DataTable GetSchemaTable() { return _reader.GetSchemaTable(); }

		public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

		public override void Close() { _reader.Close(); }

		/// <summary>
		/// SQLite keeps only integers, reals, text and blobs: the column's declared SQL Server Compact type gives
		/// back the .NET type that SQL Server Compact returns.
		/// </summary>
		public override object GetValue(int ordinal)
		{
			if (_reader.IsDBNull(ordinal)) return DBNull.Value;
			string type = _reader.GetDataTypeName(ordinal).ToLowerInvariant();
			int paren = type.IndexOf('(');
			// The declared type, lowercased and cut at its first parenthesis, picks the getter:
			// "NUMERIC(18, 2)" gives "numeric" and so a decimal. Types not listed here (nvarchar,
			// bigint, image, ...) fall to SQLite's own value, which follows the value's storage
			// class (long, double, string or byte[]) rather than the column's SQL Server Compact
			// type.
			switch (paren < 0 ? type.Trim() : type.Substring(0, paren).Trim())
			{
				case "uniqueidentifier": return _reader.GetGuid(ordinal);
				case "datetime": return _reader.GetDateTime(ordinal);
				case "bit": return _reader.GetBoolean(ordinal);
				case "tinyint": return _reader.GetByte(ordinal);
				case "smallint": return _reader.GetInt16(ordinal);
				case "int": return _reader.GetInt32(ordinal);
				case "float": return _reader.GetDouble(ordinal);
				case "real": return _reader.GetFloat(ordinal);
				case "numeric": case "decimal": case "money": return _reader.GetDecimal(ordinal);
				default: return _reader.GetValue(ordinal);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) _reader.Dispose();
			base.Dispose(disposing);
		}
	}

	public class SqlCeException : DbException
	{
		public SqlCeException(string message, int nativeError, Exception innerException)
			: base(message, innerException)
		{
			NativeError = nativeError;
		}

		/// <summary>The SQLite result code of the failure.</summary>
		public int NativeError { get; }

		/// <summary>Runs a SQLite call and reports its failure as SQL Server Compact does.</summary>
		internal static T Run<T>(Func<T> call)
		{
			try
			{
				return call();
			}
			catch (SqliteException e)
			{
				// SQLITE_NOTADB: the file is no database of this engine.
				if (e.SqliteErrorCode == 26) throw new SqlCeInvalidDatabaseFormatException(e.Message, e.SqliteErrorCode, e);
				// Every other SQLite failure becomes a plain SqlCeException whose NativeError is
				// the SQLite code, not one of SQL Server Compact's own error numbers, so code that
				// tests for those numbers finds no match here.
				throw new SqlCeException(e.Message, e.SqliteErrorCode, e);
			}
		}
	}

	public class SqlCeInvalidDatabaseFormatException : SqlCeException
	{
		public SqlCeInvalidDatabaseFormatException(string message, int nativeError, Exception innerException)
			: base(message, nativeError, innerException)
		{
		}
	}
}
