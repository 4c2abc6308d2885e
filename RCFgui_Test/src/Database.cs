/*
 * Wraps one SQLite connection and builds every statement as concatenated SQL text: Insert, Update,
 * Delete and Select assemble the text and hand it to Query or QueryWithResults, which are the only
 * places commands run. Text values are percent-encoded by Escape when written and decoded by
 * UnEscape on every value read back. Load opens or creates the file, runs its companion ".sql"
 * script for new files, then UpdateOldDatabases adds missing schema. Failures do not throw; they
 * raise the Error event with the message as sender and return -1, false, 0, "" or an empty result.
 * Settings are cached per name for one hour.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Text;
using System.IO;
using System.Data;

using System.Data.SQLite;
using System.IO.Compression;

using IXVALIN;

namespace RCFgui_Test
{
	/// <summary>
	/// Must be loaded before use; every query method checks IsOpen and quietly returns its empty or
	/// -1 result while the connection is closed.
	/// </summary>
	public class Database : IDisposable
	{
		/// <summary>
		/// Default path; Load(string) replaces it, and Reload, CleanDatabase and Dump's callers
		/// rely on the last value.
		/// </summary>
		private string _file = MainApp.DatabaseFile;
		/// <summary>
		/// Running count of executed commands, read and reset through Requests.
		/// </summary>
		private int _requests = 0;

		private SQLiteConnection db = null;

		
		private bool _disposed = false;
		
        /// <summary>
        /// The colon separators are quoted so they stay literal whatever the culture's time
        /// separator is; the result is 24-hour year-month-day hour:minute:second text.
        /// </summary>
        public static string DateTimeFormat { get { return "yyyy'-'MM'-'dd HH':'mm':'ss"; } }
        public static string DateTimeNow { get { return DateTime.Now.ToString(Database.DateTimeFormat); } }

		public static string SelectAll { get { return "*"; } }

		/// <summary>
		/// Cached setting values by name, paired with the time each was fetched in
		/// _settingLastSync; GetSetting refetches after one hour.
		/// </summary>
		private Dictionary<string, string> _settingSync = new Dictionary<string, string>();
		private Dictionary<string, DateTime> _settingLastSync = new Dictionary<string, DateTime>();

		public static bool IsOpen(Database db)
		{
			if(db != null) if(db.IsOpen()) return true;

			return false;
		}
		public bool IsOpen()
		{
			if(db != null)
			{
				return db.State == ConnectionState.Open;
			}
			return false;
		}
		/// <summary>
		/// Case-insensitive substring test on a declared column type: "INTEGER" gives Int32,
		/// anything containing "double" gives Double, and every other type, such as "TEXT" or
		/// "REAL", gives string.
		/// </summary>
		public static Type StrToType(string type)
		{
			if(type.ToLower().Contains("integer"))
			{
				return typeof(Int32);
			}
			if (type.ToLower().Contains("double"))
			{
				return typeof(Double);
			}
			return typeof(string);
		}

		/// <summary>
		/// Only the disposing path releases anything; the flag is still set either way so a second
		/// call does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					// Dispose managed objects here
					if(db != null) db.Dispose();
					db = null;

					// Clearing the event drops every subscribed handler along with the connection.
					this.Error = null;

					_file = null;
					_requests = 0;
					
				}
			}
			_disposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public System.Data.SQLite.SQLiteConnection dbConn
		{
			get
			{
				return db;
			}
		}

		/// <summary>
		/// Handlers receive the message string as the sender argument, not this object.
		/// </summary>
		public event EventHandler Error;
		private void OnError(string msg)
		{
			if(Error != null) Error(msg, EventArgs.Empty);
		}
		

		public event EventHandler Updated;
		private void OnUpdated(string msg)
		{
			if (Updated != null) Updated(msg, EventArgs.Empty);
		}

		/// <summary>
		/// Reading is destructive: it returns the count since the last read and resets it to zero.
		/// </summary>
		public int Requests { get { int r = _requests; _requests = 0; return r; } }
		
		public bool VacuumDatabase()
		{
			// Query returns -1 only on failure, so zero affected rows still counts as success
			// here.
			return Query("VACUUM;") >= 0;
		}

		public Database()
		{

		}

		/// <summary>
		/// Can run on every load, because each step checks the current schema and only adds what is
		/// missing. Only statements that succeed (schema statements report zero rows) are listed
		/// in the Updated message.
		/// </summary>
		public void UpdateOldDatabases()
		{
			string Sql = "";
			string updated = "";

			// GetTables returns a comma-joined name list, so this is a test on that text.
			if (!GetTables().Contains("remotes"))
			{
				Sql = "CREATE TABLE remotes (id INTEGER PRIMARY KEY, name TEXT, message TEXT, lat TEXT, lon TEXT, city TEXT, state TEXT, country TEXT, grid TEXT, tx TEXT, club TEXT, domain TEXT, port TEXT, voipenabled TEXT, voipport TEXT, unicode TEXT, proxyenabled TEXT, proxyhost TEXT, proxyport TEXT, lastping INTEGER DEFAULT '0');";
				
				if (this.Query(Sql) >= 0)
				{
					updated += Sql + Environment.NewLine;
				}
			}

			if(GetTables().Contains("remotes"))
			{
				// Each column check rereads the column list so it reflects the ALTER statements
				// already run above.
				if (!CommaSeparatedValues.Contains(GetTableColumns("remotes"), "lastping"))
				{
					Sql = "ALTER TABLE remotes ADD COLUMN lastping INTEGER DEFAULT '0';";

					if (this.Query(Sql) >= 0)
					{
						updated += Sql + Environment.NewLine;
					}
				}

                if (!CommaSeparatedValues.Contains(GetTableColumns("remotes"), "online"))
                {
                    Sql = "ALTER TABLE remotes ADD COLUMN online INTEGER DEFAULT '0';";

                    if (this.Query(Sql) >= 0)
                    {
                        updated += Sql + Environment.NewLine;
                    }
                }

                if (!CommaSeparatedValues.Contains(GetTableColumns("remotes"), "fav"))
                {
                    Sql = "ALTER TABLE remotes ADD COLUMN fav INTEGER DEFAULT '0';";

                    if (this.Query(Sql) >= 0)
                    {
                        updated += Sql + Environment.NewLine;
                    }
                }

                if (!CommaSeparatedValues.Contains(GetTableColumns("remotes"), "radio"))
                {
                    Sql = "ALTER TABLE remotes ADD COLUMN radio TEXT;";

                    if (this.Query(Sql) >= 0)
                    {
                        updated += Sql + Environment.NewLine;
                    }
                }

			}
			
			// Updated is raised only when at least one statement succeeded, with the succeeded
			// statements one per line.
			if(updated.Length > 0)
            {
				this.OnUpdated(updated);
			}
		}

		public bool Load()
		{
			// A non-null connection means Load already ran; call Close or Reload first.
			if (db == null)
			{
				if (System.IO.File.Exists(_file))
				{
					bool createdFile = false;
					FileInfo fi = new FileInfo(_file);
					// A file under 100 bytes is treated as new: it is recreated and, once open,
					// seeded from the script at the same path plus ".sql".
					if (fi.Length < 100)
					{
						createdFile = true;
						System.Data.SQLite.SQLiteConnection.CreateFile(_file);
					}

					string cString = "Data Source=" + _file + ";";

					try
					{
						db = new SQLiteConnection(cString);
					}
					catch (Exception ex)
					{
						this.OnError("SqliteConnection()->" + ex.Message);
						return false;
					}

					try
					{
						db.Open();

						// The seeding script must run before UpdateOldDatabases so the upgrade
						// sees the scripted tables.
						if(createdFile) Query(File.ReadAllText(_file + ".sql"));

						UpdateOldDatabases();

						
						// Reports true only if the connection actually reached the Open state.
						return (db.State == ConnectionState.Open);
					}
					catch (Exception ex)
					{
						OnError("Open()->" + ex.GetType().ToString() + "->" + ex.Message);
					}

					return false;
				}
				else
				{
					// A missing file is created and loaded through InitDatabase instead.
					return InitDatabase();
				}
			}
			else
			{
				this.OnError("Load()->Database already open!");
				return false;
			}
		}

		public bool Load(string file)
		{
			_file = file;

			return Load();
		}

		public bool Close()
		{
			// The connection is disposed only while open, but the reference is cleared in every
			// case, so a later Load starts fresh.
			if (IsOpen()) db.Dispose();
			db = null;
			return true;
		}

		public void Reload()
		{
			// Assumes an existing connection; it is closed and cleared before reloading the same
			// file.
			db.Close();
			db = null;
			Load(_file);
		}

		/// <summary>
		/// Creates the file, opens it through Load(_file), then runs the ".sql" script next to it;
		/// any exception is reported through Error and gives false.
		/// </summary>
		private bool InitDatabase()
		{
			try
			{
				System.Data.SQLite.SQLiteConnection.CreateFile(_file);
				if (Load(_file))
				{
					Query(File.ReadAllText(_file + ".sql"));
					return true;
				}
			}
			catch (Exception ex)
			{
				OnError("InitDatabase()->" + ex.Message);
			}

			return false;
		}

		public bool CleanDatabase()
		{
			// The connection must be released before the file can be deleted and recreated.
			if(IsOpen()) Close();
			
			if(File.Exists(_file)) File.Delete(_file);

			return InitDatabase();
		}
		/// <summary>
		/// Writes a schema file and a data file into a "Dumps" folder under the current directory;
		/// both are named by the day, so a second dump that day overwrites them. Any exception
		/// returns false without raising Error.
		/// </summary>
		public bool Dump()
		{
			try
			{
				if (!Directory.Exists("Dumps")) Directory.CreateDirectory("Dumps");
				
				string[] tables = CommaSeparatedValues.ToStringArray(GetTables());
				
				using (TextWriter tw = new StreamWriter("Dumps/" + DateTime.Now.ToString("MM-dd-yyyy") + ".db.tables.sql"))
				{
					tw.Write(GenerateTablesDump(tables));
					tw.Close();
				}

				
				using(TextWriter tw = new StreamWriter("Dumps/" + DateTime.Now.ToString("MM-dd-yyyy") + ".db.inserts.sql"))
				{
					tw.Write(GenerateTablesDataDump(tables));
					tw.Close();
				}
				
				

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		private string GenerateTablesDump(string[] tables)
		{
			string data = "";

			foreach (string table in tables)
			{
				data += "CREATE TABLE IF NOT EXISTS " + table + " (";
				
				SortedDictionary<int, string[]> sortedPragma = GetPragma(table);
				
				foreach(KeyValuePair<int, string[]> kvp in sortedPragma)
				{
					// Row keys from QueryWithResults start at 0, so every column but the first
					// gets a leading separator.
					if (kvp.Key > 0) data += ", ";
					
					int i = 0;
					foreach(string v in kvp.Value)
					{
						// Only name (1), type (2) and the pk flag (5) are written; a row
						// "0,id,INTEGER,0,,1" becomes "id INTEGER PRIMARY KEY".
						switch (i)
						{
							case 1:
								data += v + " ";
								break;
							case 2:
								data += v;
								break;
							case 5:
								if (v == "1") data += " PRIMARY KEY";
								break;
						}
						
						i++;
					}
				}
				
				
				data += ");" + Environment.NewLine;
			}

			return data;
		}
		/// <summary>
		/// Writes one INSERT per row, naming every column of the table in cid order. Values are
		/// written between quotes escaped again, as Insert stores them.
		/// </summary>
		private string GenerateTablesDataDump(string[] tables)
		{
			string data = "";

			foreach(string table in tables)
			{
				// Values come back already decoded by QueryWithResults, so the Escape below
				// re-encodes them to match what Insert stores.
				SortedDictionary<int, string[]> tableQuery = this.QueryWithResults("SELECT * FROM " + table + ";") ;
				
				foreach (KeyValuePair<int, string[]> kvp in tableQuery)
				{
					
					data += "INSERT INTO " + table + " (";
					
					for (int i = 0; i < GetTableColumnsCount(table); i++)
					{
						if (i > 0) data += ", ";
						data += GetColumnNameByKey(table, i);
					}
					

					data += ") VALUES (";

					int x = 0;
					foreach (string content in kvp.Value)
					{
						if (x > 0) data += ", ";
						data += "'" + Escape(content) + "'";
						x++;
					}

					data += ");" + Environment.NewLine;
				}
				
			}
			return data;

		}
		/// <summary>
		/// Runs a whole script file as one command; false if closed, the file is missing, or
		/// execution fails.
		/// </summary>
		public bool QueryFile(string file)
		{
			if (IsOpen())
			{
				if (System.IO.File.Exists(file))
				{
					if (Query(File.ReadAllText(file)) >= 0) return true;
				}
			}
			return false;
		}

		public int Count(string from, string where)
		{
			try
			{
				// The count is the first cell of the first row; a failed query yields an empty
				// result, the [0] lookup throws, and the catch turns that into 0.
				return Convert.ToInt32(Select("count(*)", from, where, null, null, null)[0][0]);
			}
			catch (Exception ex)
			{
				this.OnError("Count()->" + ex.Message);
				return 0;
			}
		}

		public int GetTotalRecords(string from)
		{
			try
			{
				return Convert.ToInt32(Select("count(*)", from, null, null, null, null)[0][0]);
			}
			catch (Exception ex)
			{
				this.OnError("GetTotalRecords()->" + ex.Message);
				return 0;
			}
		}

		/// <summary>
		/// Read-modify-write in two statements: reads the field, adds amount, and writes the sum
		/// back with the same where clause. For a stored 5 and amount 2 it writes "7".
		/// </summary>
		public int IncrementValue(string field, string from, string where, int amount)
		{
			try
			{
				string[] names = { field };
				// If no row matches, the [0] lookup throws and the method returns 0 after raising
				// Error.
				string[] values = { ((Convert.ToInt32(Select(field, from, where, null, null, null)[0][0]) + amount).ToString()) };
				
				return Update(from, names, values, where);
			}
			catch (Exception ex)
			{
				this.OnError("IncrementValue()->" + ex.Message);
				return 0;
			}
		}

		/// <summary>
		/// Returns "" for a name with no stored row; a fetched value is reused until an hour after
		/// it was read.
		/// </summary>
		public string GetSetting(string name)
		{
			// Refetches when the name was never cached or the cached value is older than one hour.
			if (!_settingLastSync.ContainsKey(name) || !_settingSync.ContainsKey(name) || DateTime.Now - _settingLastSync[name] > TimeSpan.FromHours(1))
			{
				SortedDictionary<int, string[]> val = Select("value", "settings", "name='" + Escape(name) + "'", null, null, null);
				if (val != null)
				{
					if (val.Count > 0)
					{
						if (!_settingSync.ContainsKey(name))
						{
							_settingSync.Add(name, val[0][0]);
							_settingLastSync.Add(name, DateTime.Now);
						}
						else
						{
							_settingSync[name] = val[0][0];
							_settingLastSync[name] = DateTime.Now;
						}
					}
				}
			}
			if (_settingSync.ContainsKey(name)) return _settingSync[name];
			return "";
		}
		
		public int SaveSetting(string name, string value)
		{
			// Setting the fetch time to MinValue forces the next GetSetting to reread this name
			// from the table.
			if(_settingLastSync.ContainsKey(name)) _settingLastSync[name] = DateTime.MinValue;
			
			string[] names = { "name", "value" };
            string[] values = { name, value };

            // Returns UpdateOrInsert's code: -1 after an update, the insert's result, or -2 on
            // failure.
            return UpdateOrInsert("settings", names, values, "name='" + Escape(name) + "'");
		}
		

        public string Escape(string data)
        {
            return this.RealEscape(data);
        }

        public string UnEscape(string data)
        {
            // Percent-decodes, reversing RealEscape; QueryWithResults applies it to every value
            // read.
            return Uri.UnescapeDataString(data);
        }

		public SortedDictionary<int, string[]> GetPragma(string table)
		{
			string Sql = "PRAGMA table_info(" + table + ");";
			return this.QueryWithResults(Sql);
		}

		/// <summary>
		/// Returns table names sorted and joined with commas, or "" when no tables exist or the
		/// connection is closed.
		/// </summary>
		public string GetTables()
		{
			string Tables = "";

            SortedDictionary<int, string[]> query = QueryWithResults("SELECT name FROM sqlite_master WHERE type='table' ORDER BY name;");
			foreach(KeyValuePair<int,string[]> kvp in query)
			{
				if (kvp.Key > 0) Tables += ",";
				Tables += kvp.Value[0];
			}

			return Tables;
		}

		/// <summary>
		/// Column names in cid order, joined with commas.
		/// </summary>
		public string GetTableColumns(string table)
		{
			string Columns = "";
			
			string Sql = "PRAGMA table_info(" + table + ");";
			SortedDictionary<int, string[]> query = QueryWithResults(Sql);
			foreach(KeyValuePair<int, string[]> kvp in query)
			{
				if (kvp.Key > 0) Columns += ",";
				Columns += kvp.Value[1];
			}

			return Columns;
		}

		public int GetTableColumnsCount(string table)
		{
			int Columns = 0;

			string Sql = "PRAGMA table_info(" + table + ");";
			SortedDictionary<int, string[]> query = QueryWithResults(Sql);
			foreach (KeyValuePair<int, string[]> kvp in query)
			{
				for (int i = 0; i <= kvp.Value.Length; i++)
				{
					if (i == 1)
					{
						Columns++;
					}
				}
			}

			return Columns;
		}

		public int GetColumnKey(string table, string col)
		{
			int key = -1;
			
			int i = 0;

			string Sql = "PRAGMA table_info(" + table + ");";
			SortedDictionary<int, string[]> query = QueryWithResults(Sql);
			foreach (KeyValuePair<int, string[]> kvp in query)
			{
				i = 0;
				foreach (string value in kvp.Value)
				{
					if (i == 1)
					{
						if (value == col)
						{
							return kvp.Key;
						}
					}
					i++;
				}
			}

			return key;
		}

		public string GetColumnType(string table, string col)
		{
			return GetColumnTypeByKey(table, GetColumnKey(table, col));
		}
		public string GetColumnDefaultValue(string table, string col)
		{
			return GetColumnDefaultValueByKey(table, GetColumnKey(table, col));
		}

		public string GetColumnNameByKey(string table, int col)
		{
			
			string Sql = "PRAGMA table_info(" + table + ");";
			SortedDictionary<int, string[]> query = QueryWithResults(Sql);
			int i = 0;

			foreach(KeyValuePair<int, string[]> kvp in query)
			{
				if (kvp.Key == col)
				{
					i = 0;
					foreach (string value in kvp.Value)
					{
						if (i == 1)
						{
							return value;
						}
						i++;
					}
				}
			}

			return "";
		}

		public string GetColumnTypeByKey(string table, int col)
		{
			
			string Sql = "PRAGMA table_info(" + table + ");";
			SortedDictionary<int, string[]> query = QueryWithResults(Sql);
			int i = 0;

			foreach (KeyValuePair<int, string[]> kvp in query)
			{
				if (kvp.Key == col)
				{
					i = 0;
					foreach (string value in kvp.Value)
					{
						if (i == 2)
						{
							return value;
						}
						i++;
					}
				}
			}
			
			return "";
		}
		public string GetColumnDefaultValueByKey(string table, int col)
		{

			string Sql = "PRAGMA table_info(" + table + ");";
			SortedDictionary<int, string[]> query = QueryWithResults(Sql);
			int i = 0;

			foreach (KeyValuePair<int, string[]> kvp in query)
			{
				if (kvp.Key == col)
				{
					i = 0;
					foreach (string value in kvp.Value)
					{
						if (i == 3)
						{
							return value;
						}
						i++;
					}
				}
			}

			return "";
		}

		public Boolean StrToBool(string str)
		{
			return Numeric.ToBool(str);
		}

		/// <summary>
		/// Percent-encodes percent signs and both quote marks so values cannot end a quoted SQL
		/// literal. Percent goes first so the "%27" and "%22" it introduces are not encoded again;
		/// "O'Neil 5%" becomes "O%27Neil 5%25".
		/// </summary>
		private string RealEscape(string data)
		{
			data = data.Replace("%", "%25"); // must be first!!!
			data = data.Replace("'", "%27");
			data = data.Replace("\"", "%22");

			return data;
		}

		/// <summary>
		/// Builds the same text as Insert but as REPLACE INTO and returns it without running it;
		/// null after raising Error on bad arguments.
		/// </summary>
		public string BuildInsertOrReplaceSqlString(string into, string[] names, string[] values)
		{
			StringBuilder cSql = new StringBuilder();
			if (into != null)
			{
				cSql.Append("REPLACE INTO " + into + " ");
			}
			else
			{
				OnError("Insert()->into == null");
				return null;
			}

			if (names != null && values != null)
			{
				if (names.Length == values.Length)
				{
					bool first = true;
					cSql.Append("(");
					foreach (string col in names)
					{
						if (!first)
						{
							cSql.Append("," + col);
						}
						else
						{
							cSql.Append(col);
							first = false;
						}
					}
					cSql.Append(") VALUES (");
					first = true;
					foreach (string col in values)
					{
						if (!first)
						{
							cSql.Append(",'" + Escape(col) + "'");
						}
						else
						{
							cSql.Append("'" + Escape(col) + "'");
							first = false;
						}
					}
					cSql.Append(")");
				}
				else
				{
					OnError("Insert()->names.Length != values.Length");
					return null;
				}
			}
			else
			{
				OnError("Insert()->names or values == null");
				return null;
			}


			cSql.Append(";");

			return cSql.ToString();
		}
		/// <summary>
		/// Column names and the table name go in raw; only values are escaped and quoted. Returns
		/// Query's result, -1 on bad arguments or failure.
		/// </summary>
		public int Insert(string into, string[] names, string[] values)
		{
			StringBuilder cSql = new StringBuilder();
			if(into != null)
			{
				cSql.Append("INSERT INTO " + into + " ");
			}
			else
			{
				OnError("Insert()->into == null");
				return -1;
			}

			if(names != null && values != null)
			{
				if(names.Length == values.Length)
				{
					bool first = true;
					cSql.Append("(");
					foreach (string col in names)
					{
						if (!first)
						{
							cSql.Append("," + col);
						}
						else
						{
							cSql.Append(col);
							first = false;
						}
					}
					cSql.Append(") VALUES (");
					first = true;
					foreach(string col in values)
					{
						if (!first)
						{
							cSql.Append(",'" + Escape(col) + "'");
						}
						else
						{
							cSql.Append("'" + Escape(col) + "'");
							first = false;
						}
					}
					cSql.Append(")");
				}
				else
				{
                    OnError("Insert()->names.Length != values.Length");
					return -1;
				}
			}
			else
			{
				OnError("Insert()->names or values == null");
				return -1;
			}


			cSql.Append(";");

			return Query(cSql.ToString());
		}

		/// <summary>
		/// Decides with a Count on the same where clause whether to update or insert.
		/// </summary>
		public int UpdateOrInsert(string table, string[] names, string[] values, string where)
		{
			if(Count(table, where) > 0)
			{
				if(Update(table, names, values, where) > 0)
				{
					// -1 marks a successful update, so callers must not read it as failure; -2 is
					// the failure code for both branches.
					return -1;
				}
				else
				{
					OnError("UpdateOrInsert()->Failed");
					return -2;
				}
			}
			else
			{
				// Insert passes on Query's affected-row count, which is what this branch returns
				// on success.
				int id = Insert(table, names, values);
				if (id > -1)
				{
					return id;
				}
				else
				{
                    OnError("UpdateOrInsert()->Failed");
					return -2;
				}
			}
		}

        /// <summary>
        /// Same text as Update but returned instead of run; a null table gives null without raising
        /// Error.
        /// </summary>
        public string BuildUpdateSqlString(string table, string[] names, string[] values, string where)
		{
			StringBuilder cSql = new StringBuilder();
			if(table != null)
			{
				cSql.Append("UPDATE " + table + " ");
			}
            else
            {
                return null;
            }

            if (names != null && values != null)
            {
                if (names.Length == values.Length)
                {
                    bool first = true;
                    cSql.Append("SET ");
                    for (int i = 0; i < names.Length; i++)
                    {
                        if (first)
                        {
                            first = false;
                            cSql.Append(names[i] + "='" + Escape(values[i]) + "'");
                        }
                        else
                        {
                            cSql.Append(", " + names[i] + "='" + Escape(values[i]) + "'");
                        }
                    }
                }
                else
                {
                    this.OnError("Update()->names.Lenth != values.Length");
                    return null;
                }
            }
            else
            {
                this.OnError("Update()->names or values == null");
                return null;
            }

            // A where clause is required, so this never builds an update of every row.
            if (where != null)
            {
                cSql.Append(" WHERE " + where);
            }
            else
            {
                OnError("Update()->where == null");
                return null;
            }

            cSql.Append(";");

            return cSql.ToString();
		}
		/// <summary>
		/// Returns the affected-row count, or -1 for a null table, mismatched arrays, missing
		/// where, or a failed query.
		/// </summary>
		public int Update(string table, string[] names, string[] values, string where)
		{
			StringBuilder cSql = new StringBuilder();
			if(table != null)
			{
				cSql.Append("UPDATE " + table + " ");
			}
			else
			{
				return -1;
			}

			if (names != null && values != null)
			{
				if (names.Length == values.Length)
				{
					bool first = true;
					cSql.Append("SET ");
					for (int i = 0; i < names.Length; i++)
					{
						if (first)
						{
							first = false;
							cSql.Append(names[i] + "='" + Escape(values[i]) + "'");
						}
						else
						{
							cSql.Append(", " + names[i] + "='" + Escape(values[i]) + "'");
						}
					}
				}
				else
				{
					this.OnError("Update()->names.Lenth != values.Length");
					return -1;
				}
			}
			else
			{
				this.OnError("Update()->names or values == null");
				return -1;
			}

			if (where != null)
			{
				cSql.Append(" WHERE " + where);
			}
			else
			{
                OnError("Update()->where == null");
				return -1;
			}

			cSql.Append(";");

			return Query(cSql.ToString());
		}

		/// <summary>
		/// Refuses to run without a where clause, so a whole table is never deleted through this
		/// method.
		/// </summary>
		public int Delete(string from, string where)
		{
			StringBuilder cSql = new StringBuilder();
			if (from != null)
			{
				cSql.Append("DELETE FROM " + from + " ");
			}
			else
			{
				OnError("Delete()->from == null");
				return -1;
			}

			if (where != null)
			{
				cSql.Append("WHERE " + where);
			}
			else
			{
				OnError("Delete()->where == null");
				return -1;
			}

			cSql.Append(";");

			return Query(cSql.ToString());
		}

		/// <summary>
		/// Null fields selects every column and null optional parts are left out. A null from gives
		/// an empty result after raising Error.
		/// </summary>
		public SortedDictionary<int, string[]> Select(string fields, string from, string where, string orderby, string limit, string offset)
		{
			StringBuilder cSql = new StringBuilder();
			if (fields != null)
			{
				cSql.Append("SELECT " + fields + " ");
			}
			else
			{
				cSql.Append("SELECT * ");
			}

			if (from != null)
			{
				cSql.Append("FROM " + from + " ");
			}
			else
			{
				OnError("Select()->from == null");
				return new SortedDictionary<int, string[]>();
			}

			if (where != null)
			{
				// When the clause contains "like" in any case, asterisks become SQL wildcards:
				// "name LIKE 'ab*'" runs as "name LIKE 'ab%'".
				if(where.ToLower().Contains("like"))
				{
					cSql.Append("WHERE " + where.Replace("*", "%") + " ");
				}
				else
				{
					cSql.Append("WHERE " + where + " ");
				}
			}

			if (orderby != null)
			{
				cSql.Append("ORDER BY " + orderby + " ");
			}

			if (limit != null)
			{
				cSql.Append("LIMIT " + limit + " ");
			}

			if (offset != null)
			{
				cSql.Append("OFFSET " + offset);
			}

			cSql.Append(";");

			return QueryWithResults(cSql.ToString());
		}
		
		/// <summary>
		/// Rows are keyed 0, 1, 2 in read order and every value is turned into a decoded string. A
		/// closed connection or a failing statement gives an empty dictionary.
		/// </summary>
		public SortedDictionary<int,string[]> QueryWithResults(string str)
		{
			SortedDictionary<int, string[]> values = new SortedDictionary<int, string[]>();
			if (IsOpen())
			{
				using (SQLiteCommand cmd = new SQLiteCommand())
				{
					cmd.Connection = db;
					cmd.CommandText = str;

					try
					{
						using (SQLiteDataReader sqlite_datareader = cmd.ExecuteReader())
						{
							int x = 0;
							while (sqlite_datareader.Read())
							{
								string[] row = new string[sqlite_datareader.FieldCount];
								for (int i = 0; i < sqlite_datareader.FieldCount; i++)
								{
									// Database NULL converts to "" through ToString before
									// decoding.
									row[i] = UnEscape(sqlite_datareader.GetValue(i).ToString());
								}
								values.Add(x, row);
								x++;
							}
							
							
							
							// Counted only once the reader has been read to the end; a failing
							// statement is not counted.
							CountRequest();
						}
					}
					catch (Exception ex)
					{
						this.OnError("QueryWithResults(" + str + ")->" + ex.Message);
					}
					
					
				}
			}
			else
			{
			}

			return values;
			
		}

		/// <summary>
		/// Returns ExecuteNonQuery's affected-row count, which is 0 for schema statements, or -1
		/// when closed or when execution throws.
		/// </summary>
		public int Query(string data)
		{
			int r = -1;
			
			
			if (IsOpen())
			{
				using (SQLiteCommand cmd = new SQLiteCommand(db))
				{
					
					try
					{
						cmd.CommandText = data;

						try
						{
							r = cmd.ExecuteNonQuery();
						}
						catch (Exception ex)
						{
							this.OnError("Query(" + data + ")->" + ex.Message);
						}
						
						// Counted even when execution failed, since the inner catch swallows the
						// exception.
						CountRequest();
					}
					catch (Exception ex)
					{
						this.OnError("Query()->" + ex.Message);
						r = -1;
					}
				}
			}
			else
			{
			}

			
			
			return r;
		}

		private void CountRequest()
		{
			_requests++;
			// Wraps to zero just short of Int32.MaxValue so the increment can never overflow.
			if (_requests >= Int32.MaxValue - 4) _requests = 0;
		}

		/// <summary>
		/// Column names come from cols in the same order as each row's values. A repeated name is
		/// added once, and every column is string typed.
		/// </summary>
		public static DataTable ToDataTable(string cols, SortedDictionary<int,string[]> data)
		{
			DataTable dt = new DataTable();
			
			// Duplicate names in cols are added once, so rows fill those shared columns by
			// position.
			foreach(string col in CommaSeparatedValues.Split(cols))
			{
				DataColumn dc = new DataColumn(col);
                dc.DataType = typeof(string);
				if (!dt.Columns.Contains(col)) dt.Columns.Add(dc);
			}
			
			
			
			dt.Rows.Clear();

			foreach(KeyValuePair<int, string[]> kvp in data)
			{
				DataRow dr = dt.NewRow();

				int x = 0;
				foreach (string value in kvp.Value)
				{
					// Values map to column names by position in cols; a row with more values than
					// names has no column for the extra ones.
					string col = CommaSeparatedValues.ElementAt(cols, x);
					dr[col] = value;
					x++;
				}
				
				dt.Rows.Add(dr);
			}
			
			
			return dt;
		}
		
	}
}
