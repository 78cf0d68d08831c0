// Stand-in for System.Data.OleDb with the Jet provider (Microsoft.Jet.OLEDB.4.0): Mono's own only throws
// "not implemented". Only the members that Core and Controls call. Data Source is a SQLite file (for an
// .mdb), a folder of delimited text files (one table a file: "data.csv" is table "data#csv", with view
// "data.csv") or an .xls/.xlsx workbook (one table a sheet: "Sheet1$", read with ExcelDataReader). Text
// files and workbooks are loaded into an in-memory SQLite database, where the SQL runs; changes to them
// are not written back.
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using ExcelDataReader;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbSchemaGuid
	{
		public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
	}

	public sealed class OleDbConnection : IDisposable
	{
		private string connectionString;
		internal SqliteConnection Sqlite;

		public OleDbConnection(string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>
		/// Each call here makes a new SQLite connection, whereas OleDbConnection.Open throws
		/// InvalidOperationException when the connection is already open.
		/// </summary>
		public void Open()
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			object value;
			string source = builder.TryGetValue("Data Source", out value) ? value.ToString() : "";
			string properties = builder.TryGetValue("Extended Properties", out value) ? value.ToString() : "";
			bool header = true;
			foreach (string property in properties.Split(';'))
			{
				string[] pair = property.Split('=');
				if (pair.Length == 2 && pair[0].Trim().Equals("HDR", StringComparison.OrdinalIgnoreCase))
					header = pair[1].Trim().Equals("Yes", StringComparison.OrdinalIgnoreCase);
			}
			string extension = Path.GetExtension(source).ToLowerInvariant();
			bool excel = properties.TrimStart().StartsWith("Excel", StringComparison.OrdinalIgnoreCase) || extension == ".xls" || extension == ".xlsx";
			if (!Directory.Exists(source) && !excel)
			{
				SqliteConnectionStringBuilder file = new SqliteConnectionStringBuilder();
				file.DataSource = source;
				file.FailIfMissing = true;
				Sqlite = new SqliteConnection(file.ToString());
				Sqlite.Open();
				return;
			}
			Sqlite = new SqliteConnection("Data Source=:memory:");
			Sqlite.Open();
			if (excel)
			{
				using (FileStream stream = File.OpenRead(source))
				using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
				{
					do
					{
						List<object[]> rows = new List<object[]>();
						while (reader.Read())
						{
							object[] row = new object[reader.FieldCount];
							for (int i = 0; i < row.Length; i++)
								row[i] = reader.GetValue(i);
							rows.Add(row);
						}
						load(reader.Name + "$", rows, header);
					} while (reader.NextResult());
				}
				return;
			}
			foreach (string path in Directory.GetFiles(source))
			{
				string name = Path.GetFileName(path);
				if (Array.IndexOf(new string[] { ".csv", ".txt", ".tab", ".asc" }, Path.GetExtension(path).ToLowerInvariant()) < 0)
					continue;
				load(name.Replace('.', '#'), readDelimited(path), header);
				execute("CREATE VIEW " + Quote(name) + " AS SELECT * FROM " + Quote(name.Replace('.', '#')));
			}
		}

		public void Close()
		{
			if (Sqlite != null)
				Sqlite.Close();
			Sqlite = null;
		}

		public void Dispose()
		{
			Close();
		}

		/// <summary>Lists the tables, each with TABLE_NAME and TABLE_TYPE "TABLE".</summary>
		public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
		{
			// Here schema and restrictions are ignored and only TABLE_NAME and TABLE_TYPE are
			// filled, whereas OleDb returns more columns and filters by the restrictions.
			DataTable table = new DataTable("Tables");
			table.Columns.Add("TABLE_NAME");
			table.Columns.Add("TABLE_TYPE");
			using (SqliteCommand command = new SqliteCommand("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' ORDER BY name", Sqlite))
			using (SqliteDataReader reader = command.ExecuteReader())
				while (reader.Read())
					table.Rows.Add(reader.GetString(0), "TABLE");
			return table;
		}

		internal static string Quote(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		private void execute(string sql)
		{
			using (SqliteCommand command = new SqliteCommand(sql, Sqlite))
				command.ExecuteNonQuery();
		}

		/// <summary>
		/// Makes a table of the rows. The first row names the columns when header is set; other
		/// columns are F1, F2... Each column's type is INTEGER, DOUBLE, DATETIME or TEXT, as its values allow.
		/// </summary>
		private void load(string table, List<object[]> rows, bool header)
		{
			rows.RemoveAll(delegate(object[] row) { return Array.TrueForAll(row, delegate(object cell) { return cell == null || cell is DBNull || cell.ToString().Length == 0; }); });
			int count = 1;
			foreach (object[] row in rows)
				count = Math.Max(count, row.Length);
			string[] columns = new string[count];
			string[] types = new string[count];
			for (int i = 0; i < count; i++)
			{
				object name = header && rows.Count > 0 && i < rows[0].Length ? rows[0][i] : null;
				columns[i] = Quote(name == null || name.ToString().Trim().Length == 0 ? "F" + (i + 1) : name.ToString().Trim()) + " ";
				for (int r = header ? 1 : 0; r < rows.Count; r++)
				{
					object cell = i < rows[r].Length ? rows[r][i] : null;
					if (cell == null || cell is DBNull || cell.ToString().Length == 0)
						continue;
					long integer;
					double real;
					// Every non-empty cell below the header decides the type here: INTEGER mixed
					// with DOUBLE gives DOUBLE, and any other mix gives TEXT. Jet instead guesses
					// from a limited number of leading rows.
					string type = cell is DateTime ? "DATETIME" : cell is double || cell is int || cell is long ? (Convert.ToDouble(cell) % 1 == 0 ? "INTEGER" : "DOUBLE")
						: long.TryParse(cell.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out integer) ? "INTEGER"
						: double.TryParse(cell.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out real) ? "DOUBLE" : "TEXT";
					types[i] = types[i] == null || types[i] == type ? type : (types[i] == "DOUBLE" || types[i] == "INTEGER") && (type == "DOUBLE" || type == "INTEGER") ? "DOUBLE" : "TEXT";
				}
				types[i] = types[i] ?? "TEXT";
			}
			StringBuilder create = new StringBuilder();
			StringBuilder insert = new StringBuilder();
			for (int i = 0; i < count; i++)
			{
				create.Append(i == 0 ? "" : ", ").Append(columns[i]).Append(types[i]);
				insert.Append(i == 0 ? "" : ", ").Append("@p").Append(i);
			}
			execute("CREATE TABLE " + Quote(table) + " (" + create + ")");
			using (SqliteTransaction transaction = Sqlite.BeginTransaction())
			using (SqliteCommand command = new SqliteCommand("INSERT INTO " + Quote(table) + " VALUES (" + insert + ")", Sqlite, transaction))
			{
				for (int r = header ? 1 : 0; r < rows.Count; r++)
				{
					command.Parameters.Clear();
					for (int i = 0; i < count; i++)
					{
						object cell = i < rows[r].Length ? rows[r][i] : null;
						if (cell == null || cell.ToString().Length == 0)
							cell = DBNull.Value;
						else if (types[i] == "TEXT")
							cell = Convert.ToString(cell, CultureInfo.InvariantCulture);
						command.Parameters.Add(new SqliteParameter("@p" + i, cell));
					}
					command.ExecuteNonQuery();
				}
				transaction.Commit();
			}
		}

		/// <summary>Reads a comma-delimited file; quoted fields may hold commas, quotes ("") and line breaks.</summary>
		private static List<object[]> readDelimited(string path)
		{
			// Only commas split fields here, and neither schema.ini nor a Format setting in
			// Extended Properties is read, unlike Jet's text driver, which takes its delimiter
			// from them.
			List<object[]> rows = new List<object[]>();
			List<object> row = new List<object>();
			StringBuilder field = new StringBuilder();
			string text = File.ReadAllText(path);
			bool quoted = false;
			for (int i = 0; i <= text.Length; i++)
			{
				char c = i < text.Length ? text[i] : '\n';
				if (quoted)
				{
					if (c != '"')
						field.Append(c);
					else if (i + 1 < text.Length && text[i + 1] == '"')
						field.Append(text[++i]);
					else
						quoted = false;
				}
				else if (c == '"')
					quoted = true;
				else if (c == ',' || c == '\n')
				{
					row.Add(field.ToString());
					field.Length = 0;
					if (c == '\n')
					{
						rows.Add(row.ToArray());
						row.Clear();
					}
				}
				else if (c != '\r')
					field.Append(c);
			}
			return rows;
		}
	}

	public sealed class OleDbCommand
	{
		public OleDbCommand()
		{
		}

		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
		}

		public string CommandText { get; set; }

		public CommandType CommandType { get; set; } = CommandType.Text;

		public OleDbConnection Connection { get; set; }

		/// <summary>TableDirect reads the whole table named by CommandText.</summary>
		internal SqliteCommand Create()
		{
			return new SqliteCommand(CommandType == CommandType.TableDirect ? "SELECT * FROM " + OleDbConnection.Quote(CommandText) : CommandText, Connection.Sqlite);
		}

		public OleDbDataReader ExecuteReader()
		{
			using (SqliteCommand command = Create())
			using (SqliteDataReader reader = command.ExecuteReader())
				return new OleDbDataReader(reader);
		}

		public int ExecuteNonQuery()
		{
			using (SqliteCommand command = Create())
				return command.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Holds the rows read at once, so no lock stays on the file while they are walked: Jet lets
	/// another connection (an SQLCommand) write to the table meanwhile.
	/// </summary>
	public sealed class OleDbDataReader
	{
		private string[] names;
		private string[] types;
		private List<object[]> rows = new List<object[]>();
		private int row = -1;

		internal OleDbDataReader(SqliteDataReader reader)
		{
			names = new string[reader.FieldCount];
			types = new string[reader.FieldCount];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = reader.GetName(i);
				types[i] = reader.GetDataTypeName(i);
			}
			while (reader.Read())
			{
				object[] values = new object[names.Length];
				reader.GetValues(values);
				rows.Add(values);
			}
		}

		public int FieldCount => names.Length;

		/// <summary>
		/// Before the first Read the index is -1, so the list throws ArgumentOutOfRangeException,
		/// where OleDbDataReader throws InvalidOperationException.
		/// </summary>
		public object this[int index] => rows[row][index];

		public string GetName(int index) => names[index];

		public string GetDataTypeName(int index) => types[index];

		public bool Read() => ++row < rows.Count;
	}

	public sealed class OleDbDataAdapter
	{
		private OleDbCommand command;

		public OleDbDataAdapter(OleDbCommand command)
		{
			this.command = command;
		}

		public int Fill(DataSet dataSet)
		{
			// This needs Open to have been called first, because Connection.Sqlite is null
			// otherwise; OleDbDataAdapter.Fill opens a closed connection itself and closes it
			// again.
			using (SqliteDataAdapter adapter = new SqliteDataAdapter(command.Create()))
				return adapter.Fill(dataSet);
		}
	}
}
