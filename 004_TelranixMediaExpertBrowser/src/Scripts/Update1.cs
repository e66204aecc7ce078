/*
 * Upgrades the database with step 1. It runs the embedded 1.sql script and then cleans the Keyword
 * table: it trims words, deletes blank ones and merges repeats of an already trimmed word into one
 * kept row. RemoveUpdateKeywords does the table work and returns a map from each removed or merged
 * keyword id to its replacement id, or to null when the keyword is gone. TrimKeywords passes every
 * MediaElement keyword list through RebuildMediaElementKeywords with that map. All of this happens
 * in one transaction, which is committed at the end.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Text;

namespace Telranix.MediaExpert.Browser.Scripts
{
	public sealed class Update1 : UpdateBase
	{
		private static readonly char[] KeywordSeparators = { ';' };

		/// <summary>
		/// Rewrites a ';'-separated id list in place from the id map and returns whether anything
		/// changed. Example: ';5;7;9;' where 7 maps to 5 and 9 maps to null gives ';5;', because 9
		/// is dropped and 5 already appears. If 7 maps to 12 instead, the result is ';5;12;'.
		/// </summary>
		private static bool RebuildMediaElementKeywords(Dictionary<string, string> removeDic, ref string keyword)
		{
			string[] values = keyword.Split(KeywordSeparators, StringSplitOptions.RemoveEmptyEntries);
			if (values.Length == 0) return false;

			int i;
			bool change = false;

			// A mapped id is replaced by its target, or blanked when the target is null or already
			// stands at another position, so a merge does not add a second copy of the target.
			for (i = values.Length - 1; i > -1; i--)
			{
				string trimmedId;
				if (removeDic.TryGetValue(values[i], out trimmedId))
				{
					if (trimmedId != null)
					{
						for (int j = values.Length - 1; j > -1; j--)
						{
							if (values[j] == trimmedId && j != i)
							{
								trimmedId = null;
								break;
							}
						}
					}
					values[i] = trimmedId;
					change = true;
				}
			}

			if (change)
			{
				StringBuilder sb = new StringBuilder();
				for (i = 0; i < values.Length; i++)
				{
					string id = values[i];
					if (id == null) continue;
					sb.Append(';');
					sb.Append(id);
				}
				// Ids are written as ';a;b;' with leading and trailing separators; if every id was
				// blanked, the result is an empty string.
				if (sb.Length != 0) sb.Append(';');
				keyword = sb.ToString();
			}

			return change;
		}

		/// <summary>
		/// Sorts every Keyword row in one read pass and deletes blank rows at once; renames and
		/// merges wait until the reader is closed.
		/// </summary>
		private static Dictionary<string, string> RemoveUpdateKeywords(SqlCeConnection connection, SqlCeTransaction transaction)
		{
			// Holds the first already-trimmed spelling of each word, compared case-insensitively;
			// these rows stay unchanged and are the merge targets.
			Dictionary<string, long> trimmedDic = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, string> modifiedDic = new Dictionary<string, string>();
			List<KeyValuePair<long, string>> updateDic = new List<KeyValuePair<long, string>>();
			long id;

			using (SqlCeCommand deleteCommand = connection.CreateCommand())
			{
				deleteCommand.CommandText = @"DELETE FROM [Keyword] WHERE [Id] = @Id";
				deleteCommand.Transaction = transaction;
				SqlCeParameter pid1 = deleteCommand.Parameters.Add("Id", System.Data.SqlDbType.BigInt);
				deleteCommand.Prepare();

				using (SqlCeCommand command = connection.CreateCommand())
				{
					command.CommandText = @"SELECT [Id], [Word] FROM [Keyword]";
					using (SqlCeDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							id = reader.GetInt64(0);
							string keyword = reader.GetString(1);
							string trim = keyword.Trim();

							// A word that is only whitespace is deleted and mapped to null so
							// media lists drop it; a word that needs trimming, or repeats a kept
							// word, goes to updateDic.
							if (trim.Length == 0)
							{
								pid1.Value = id;
								deleteCommand.ExecuteNonQuery();
								modifiedDic.Add(id.ToString(), null);
							}
							else if (trim.Length == keyword.Length && !trimmedDic.ContainsKey(trim))
							{
								trimmedDic.Add(trim, id);
							}
							else
							{
								updateDic.Add(new KeyValuePair<long, string>(id, trim));
							}
						}
					}
				}

				// With nothing to rename or merge, only the deletions are reported.
				if (updateDic.Count == 0)
				{
					return modifiedDic;
				}

				using (SqlCeCommand updateCommand = connection.CreateCommand())
				{
					updateCommand.CommandText = @"UPDATE [Keyword] SET [Word] = @Word WHERE [Id] = @Id";
					updateCommand.Transaction = transaction;
					SqlCeParameter pid2 = updateCommand.Parameters.Add("Id", System.Data.SqlDbType.BigInt);
					SqlCeParameter pword2 = updateCommand.Parameters.Add("Word", System.Data.SqlDbType.NVarChar, 4000);
					updateCommand.Prepare();

					for (int i = updateDic.Count - 1; i > -1; i--)
					{
						KeyValuePair<long, string> item = updateDic[i];
						// A trimmed word equal to a kept word is merged: the row is deleted and
						// its id is mapped to the kept id. Otherwise the row is renamed in place
						// and keeps its id, so it needs no mapping. Renamed words are not added to
						// trimmedDic, so they are not matched against each other.
						if (trimmedDic.TryGetValue(item.Value, out id))
						{
							modifiedDic.Add(item.Key.ToString(), id.ToString());
							pid1.Value = item.Key;
							deleteCommand.ExecuteNonQuery();
						}
						else
						{
							pid2.Value = item.Key;
							pword2.Value = item.Value;
							updateCommand.ExecuteNonQuery();
						}
					}
				}

				return modifiedDic;
			}
		}

		private void TrimKeywords()
		{
			using (SqlCeConnection connection = CreateConnection())
			{
				using (SqlCeTransaction transaction = connection.BeginTransaction())
				{
					Dictionary<string, string> modDic = RemoveUpdateKeywords(connection, transaction);
					// An empty map means no keyword id changed, so media rows need no rewrite.
					if (modDic.Count == 0)
					{
						transaction.Commit();
						return;
					}

					using (SqlCeCommand readerCommand = connection.CreateCommand())
					{
						using (SqlCeCommand updateCommand = connection.CreateCommand())
						{
							readerCommand.CommandText = "SELECT [Id], [Keywords] FROM [MediaElement]";
							updateCommand.CommandText = "UPDATE [MediaElement] SET [Keywords] = @Keywords WHERE [Id] = @Id";
							updateCommand.Transaction = transaction;
							SqlCeParameter pid = updateCommand.Parameters.Add("Id", System.Data.SqlDbType.BigInt);
							SqlCeParameter pkeywords = updateCommand.Parameters.Add("Keywords", System.Data.SqlDbType.NText);
							updateCommand.Prepare();

							using (SqlCeDataReader reader = readerCommand.ExecuteReader())
							{
								while (reader.Read())
								{
									// Null or empty lists are skipped, and only rows whose list
									// actually changed are written back.
									if (reader.IsDBNull(1)) continue;
									string keyword = reader.GetString(1);
									if (keyword.Length == 0) continue;
									if (!RebuildMediaElementKeywords(modDic, ref keyword)) continue;

									pid.Value = reader.GetInt64(0);
									pkeywords.Value = keyword;
									updateCommand.ExecuteNonQuery();
								}
							}
						}
					}

					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// The script runs on its own connection before the keyword clean-up opens its transaction.
		/// </summary>
		protected override void Update()
		{
			RunScript("1.sql");
			TrimKeywords();
		}
	}
}
