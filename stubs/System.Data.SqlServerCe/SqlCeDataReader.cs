// Stand-in for SqlCeDataReader and SqlCeException of System.Data.SqlServerCe (SQL Server Compact), reading rows
// of SQLite through Microsoft.Data.Sqlite.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeDataReader : IDisposable
	{
		private readonly SqliteDataReader _reader;

		internal SqlCeDataReader(SqliteDataReader reader)
		{
			_reader = reader;
		}

		public bool Read()
		{
			return SqlCeException.Run(() => _reader.Read());
		}

		public bool IsDBNull(int ordinal) { return _reader.IsDBNull(ordinal); }

		public bool GetBoolean(int ordinal) { return _reader.GetBoolean(ordinal); }

		public int GetInt32(int ordinal) { return _reader.GetInt32(ordinal); }

		public long GetInt64(int ordinal) { return _reader.GetInt64(ordinal); }

		public string GetString(int ordinal) { return _reader.GetString(ordinal); }

		public long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
		{
			return _reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
		}

		/// <summary>
		/// SQLite keeps only integers, reals, text and blobs: the column's declared SQL Server Compact type gives
		/// back the .NET type that SQL Server Compact returns.
		/// </summary>
		public object GetValue(int ordinal)
		{
			if (_reader.IsDBNull(ordinal)) return DBNull.Value;
			string type = _reader.GetDataTypeName(ordinal).ToLowerInvariant();
			int paren = type.IndexOf('(');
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

		public void Dispose()
		{
			_reader.Dispose();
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
