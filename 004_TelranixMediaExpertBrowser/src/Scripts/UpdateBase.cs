/*
 * Drives the schema upgrades of the SQL Server Compact database. RunUpdates reads the stored
 * number from the Version table and finds the direct UpdateBase subclasses in this namespace,
 * numbered by their names. It runs each one above the stored number in ascending order. Each Run
 * calls the subclass's Update and then writes that step's number, so a failure leaves the last
 * finished step recorded. A database stamped higher than any known step gets an error message and
 * an application shutdown. WriteExpectedVersion stamps the highest step without running anything.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Telranix.MediaExpert.Browser.Scripts
{
	public abstract class UpdateBase
	{
		protected SqlCeConnection CreateConnection()
		{
			SqlCeConnection connection = new SqlCeConnection(AppEnvironment.DatabaseConnectionString);
			connection.Open();
			return connection;
		}

		/// <summary>
		/// Returns 0 when opening fails with any other format error or the Version table cannot be
		/// read. For error 25138, SqlCeEngine.Upgrade converts the file in place and it is opened
		/// again.
		/// </summary>
		private static int GetDatabaseActualVersion()
		{
			using (SqlCeConnection connection = new SqlCeConnection(AppEnvironment.DatabaseConnectionString))
			{
				using (SqlCeCommand command = connection.CreateCommand())
				{
					try
					{
						connection.Open();
					}
					catch (SqlCeInvalidDatabaseFormatException ex)
					{
						if (ex.NativeError == 25138)
						{
							//database needs upgrading
							string connectionString = AppEnvironment.DatabaseConnectionString;
							using (SqlCeEngine engine = new SqlCeEngine(connectionString))
							{
								engine.Upgrade();
								connection.Open();
							}
						}
						else
						{
							return 0;
						}
					}

					try
					{
						command.CommandText = @"SELECT [Value] FROM [Version]";
						using (SqlCeDataReader reader = command.ExecuteReader())
						{
							// An empty Version table also counts as 0, so every numbered step
							// runs.
							return !reader.Read() ? 0 : reader.GetInt32(0);
						}
					}
					catch (SqlCeException)
					{
						return 0;
					}
				}
			}
		}

		private static int GetExpectedVersion(IEnumerable<Tuple<int, Type>> versions)
		{
			// Enumerable.Max throws on an empty sequence, so at least one update type must exist.
			return versions.Max(v => v.Item1);
		}

		private static string GetScript(string scriptName)
		{
			// The resource is looked up in Database's assembly under UpdateBase's namespace plus
			// the name, so '1.sql' becomes 'Telranix.MediaExpert.Browser.Scripts.1.sql'.
			Assembly assembly = typeof(Database).Assembly;
			using (Stream stream = assembly.GetManifestResourceStream(typeof(UpdateBase), scriptName))
			{
				return new StreamReader(stream).ReadToEnd();
			}
		}

		private static IEnumerable<Tuple<int, Type>> GetUpdateTypes()
		{
			Type updateBaseType = typeof(UpdateBase);

			// Only direct subclasses in this exact namespace count; a name without a number gives
			// version 0, so that type is skipped whenever the stored version is 0 or more.
			return from type in updateBaseType.Assembly.GetTypes()
					where type.BaseType == updateBaseType &&
							type.Namespace == updateBaseType.Namespace
					select new
					{
						t = type,
						version = GetVersion(type)
					} into a
					select new Tuple<int, Type>(a.version, a.t);
		}

		private static int GetVersion(Type type)
		{
			int version;

			// Drops the six-character prefix, so Update12 gives 12; a name of six characters or
			// fewer gives 0.
			if (type.Name.Length > 6 &&
				int.TryParse(type.Name.Substring(6), out version))
			{
				return version;
			}
			return 0;
		}

		internal void Run()
		{
			// The version is written only after Update returns, so a step that throws is run again
			// by the next RunUpdates.
			this.Update();
			WriteVersion(GetVersion(GetType()));
		}

		protected void RunScript(string scriptname)
		{
			string script = GetScript(scriptname);
			// Statements are split on a line holding only GO, with Windows or Unix line ends; a GO
			// that is not on its own line stays inside the statement.
			string[] statements = script.Split(
				new string[] { "\r\nGO\r\n", "\nGO\n" },
				StringSplitOptions.RemoveEmptyEntries);

			if (statements.Length == 0) return;

			using (SqlCeConnection connection = CreateConnection())
			{
				using (SqlCeCommand command = connection.CreateCommand())
				{
					foreach (string item in statements)
					{
						// Empty pieces, such as those between two GO lines, are skipped.
						// Statements run without a transaction, so a failure stops the script
						// after the earlier statements are already applied.
						string sql = item.Trim();
						if (sql.Length == 0) continue;
						command.CommandText = sql;
						command.ExecuteNonQuery();
					}
				}
			}
		}

		public static void RunUpdates()
		{
			int actualVersion = GetDatabaseActualVersion();
			Tuple<int, Type>[] versions = GetUpdateTypes().ToArray();
			int expectedVersion = GetExpectedVersion(versions);

			// Refuses a database stamped higher than the newest known step; the message uses the
			// main window's title as its caption when one exists.
			if (expectedVersion < actualVersion)
			{
				new Window
				{
					Width = 0,
					Height = 0,
					ShowInTaskbar = false,
					WindowStyle = WindowStyle.None,
					AllowsTransparency = true,
					Background = null
				}.Show();

				Window owner = Application.Current?.MainWindow;

				Helpers.Helper.GetService<IMessageDialogService>().Show(
					"The application version is incorrect.",
					owner == null ? string.Empty : owner.Title,
					MessageBoxButton.OK,
					MessageBoxImage.Error);

				if (Application.Current == null)
				{
					Environment.FailFast("The application version is incorrect.");
				}
				else
				{
					Application.Current.Shutdown();
				}
			}

			// Steps above the stored version run in ascending order, each in a new instance. With
			// a stored 3 and steps 1 to 9, Update4 to Update9 run.
			IEnumerable<Type> updates = from v in versions
										where v.Item1 > actualVersion
										orderby v.Item1
										select v.Item2;

			foreach (Type t in updates)
			{
				UpdateBase update = (UpdateBase)Activator.CreateInstance(t);
				update.Run();
			}
		}

		/// <summary>
		/// Stamps the highest known step number without running any update.
		/// </summary>
		internal static void WriteExpectedVersion()
		{
			Tuple<int, Type>[] version = GetUpdateTypes().ToArray();
			int maxVersion = GetExpectedVersion(version);
			WriteVersion(maxVersion);
		}

		/// <summary>
		/// Updates the Version row and inserts one when the update touched no row.
		/// </summary>
		private static void WriteVersion(int version)
		{
			using (SqlCeConnection connection = new SqlCeConnection(AppEnvironment.DatabaseConnectionString))
			{
				using (SqlCeCommand command = connection.CreateCommand())
				{
					connection.Open();
					command.Parameters.Add("Value", System.Data.SqlDbType.Int).Value = version;
					command.CommandText = @"UPDATE Version SET Value=@Value";

					if (command.ExecuteNonQuery() == 0)
					{
						command.CommandText = @"INSERT INTO Version VALUES (@Value)";
						command.ExecuteNonQuery();
					}
				}
			}
		}

		protected abstract void Update();
	}
}
