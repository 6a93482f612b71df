// Part of the SQL Server stand-in (see Program.cs): the SQLite side.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
	interface ISink
	{
		void Rows(List<Col> cols, List<object[]> rows);
		void Count(long n, int cmd);
	}

	class Frame
	{
		public Dictionary<string, string> Types = new Dictionary<string, string>();
		public Dictionary<string, object> Values = new Dictionary<string, object>();
		public ISink Sink;
	}

	// Runs parsed T-SQL on SQLite: statements go to SQLite, procedure logic (DECLARE, SET, IF, EXEC)
	// is interpreted here. Values are kept as SQLite holds them: long, double, string, null;
	// datetime as 'yyyy-MM-dd HH:mm:ss.fff' text, bit as 0/1.
	class Engine
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly string[] DateFormats = {
			"yyyy-MM-dd HH:mm:ss.fff", "yyyy-M-d", "yyyy-M-d H:m", "yyyy-M-d H:m:s", "yyyy-M-d H:m:s.FFFFFFF", "yyyy-M-d h:m tt",
			"yyyy-M-d h:m:s tt", "yyyy-M-dTH:m:s", "yyyy-M-dTH:m:s.FFFFFFF", "yyyy/M/d", "yyyy/M/d H:m", "yyyy/M/d H:m:s",
			"yyyy/M/d H:m:s.FFFFFFF", "yyyy/M/d h:m:s tt", "M/d/yyyy", "M/d/yyyy H:m", "M/d/yyyy H:m:s", "M/d/yyyy H:m:s.FFFFFFF",
			"M/d/yyyy h:m tt", "M/d/yyyy h:m:s tt", "yyyyMMdd", "yyyyMMdd H:m:s", "MMM d yyyy", "MMM d yyyy h:mmtt" };

		SqliteConnection conn;
		Dictionary<string, List<Col>> tables = new Dictionary<string, List<Col>>(StringComparer.OrdinalIgnoreCase);
		Dictionary<string, Proc> procs = new Dictionary<string, Proc>(StringComparer.OrdinalIgnoreCase);
		SqlError fnError;
		public readonly object Lock = new object();

		public Engine(string file, string schema)
		{
			bool fresh = !File.Exists(file);
			if (fresh)
				foreach (string side in new[] { "-wal", "-shm", "-journal" })
					File.Delete(file + side);
			conn = new SqliteConnection("Data Source=" + file + ";Pooling=False");
			conn.Open();
			Functions();
			Sql("PRAGMA journal_mode=WAL", null, false);
			if (!fresh)
			{
				LoadTables();
				return;
			}
			try
			{
				Sql("CREATE TABLE tsql_procs (name TEXT PRIMARY KEY COLLATE NOCASE, body TEXT)", null, false);
				foreach (string batch in Regex.Split(File.ReadAllText(schema), @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
					if (batch.Trim() != "")
						Batch(batch, new Frame());
			}
			catch
			{
				conn.Close();
				File.Delete(file);
				throw;
			}
		}

		void Functions()
		{
			conn.CreateFunction("tsql_int", (object x) => Fn(() => ToInt(x)), true);
			conn.CreateFunction("tsql_bit", (object x) => Fn(() => ToBit(x)), true);
			conn.CreateFunction("tsql_dt", (object x) => Fn(() => ToDate(x)), true);
			conn.CreateFunction("tsql_num", (object x) => Fn(() => ToNum(x)), true);
			conn.CreateFunction("tsql_str", (object x) => Fn(() => ToStr(x)), true);
			conn.CreateFunction("tsql_add", (object a, object b) => Fn(() => AddValues(a, b)), true);
			conn.CreateFunction("tsql_now", () => Fmt(DateTime.Now));
			conn.CreateFunction("tsql_datepart", (string part, object x) => Fn(() => DatePart(part, x)), true);
			conn.CreateFunction("tsql_contains", (object a, object b) => Fn(() => Contains(a, b)), true);
		}

		object Fn(Func<object> f)
		{
			try
			{
				return f();
			}
			catch (SqlError e)
			{
				fnError = e;
				throw;
			}
		}

		public List<Col> Table(string name)
		{
			List<Col> c;
			return tables.TryGetValue(name, out c) ? c : null;
		}

		void LoadTables()
		{
			tables.Clear();
			var names = Sql("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' AND name <> 'tsql_procs'", null, true);
			foreach (var n in names)
			{
				var cols = new List<Col>();
				foreach (var r in Sql("PRAGMA table_info(" + Parser.Q((string)n[0]) + ")", null, true))
				{
					string type = ((string)r[2]).ToLowerInvariant();
					bool ident = type == "integer" && (long)r[5] != 0;
					cols.Add(new Col { Name = (string)r[1], Type = ident ? "int" : type, Ident = ident });
				}
				tables[(string)n[0]] = cols;
			}
		}

		List<object[]> Sql(string sql, Frame f, bool rows)
		{
			var r = new List<object[]>();
			fnError = null;
			try
			{
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = sql;
					if (f != null)
						foreach (var kv in f.Types)
						{
							object v;
							f.Values.TryGetValue(kv.Key, out v);
							cmd.Parameters.AddWithValue("@" + kv.Key, v ?? DBNull.Value);
						}
					if (!rows)
					{
						r.Add(new object[] { (long)cmd.ExecuteNonQuery() });
						return r;
					}
					using (var rd = cmd.ExecuteReader())
						while (rd.Read())
						{
							var row = new object[rd.FieldCount];
							for (int i = 0; i < row.Length; i++)
								row[i] = rd.IsDBNull(i) ? null : rd.GetValue(i);
							r.Add(row);
						}
				}
			}
			catch (SqliteException e)
			{
				if (fnError != null)
					throw fnError;
				string m = e.Message;
				var mm = Regex.Match(m, @"^SQLite Error \d+: '(.*)'\.?$", RegexOptions.Singleline);
				if (mm.Success)
					m = mm.Groups[1].Value;
				// Constraint failures keep SQLite's message text, and every other SQLite failure
				// gets number 50000, unlike SQL Server, which gives each error its own number and
				// wording.
				throw new SqlError(m.Contains("NOT NULL") ? 515 : m.Contains("UNIQUE") ? 2627 : 50000, m);
			}
			return r;
		}

		object Scalar(string sql, Frame f)
		{
			var r = Sql(sql, f, true);
			return r.Count > 0 && r[0].Length > 0 ? r[0][0] : null;
		}

		public void Batch(string sql, Frame f)
		{
			Run(new Parser(this, sql, f.Types).Batch(), f);
		}

		public void ExecuteSql(string sql, string defs, List<string> names, List<object> values, ISink sink)
		{
			var f = new Frame { Sink = sink };
			if (defs != null)
				foreach (var d in new Parser(this, defs, null).ParamDefs())
					f.Types[d.Name] = d.Type;
			for (int i = 0; i < values.Count; i++)
				if (names[i] != null && f.Types.ContainsKey(names[i]))
					f.Values[names[i]] = Convert(values[i], f.Types[names[i]]);
			if (sql == null)
				throw new SqlError(102, "Incorrect syntax near 'sp_executesql'.");
			Batch(sql, f);
		}

		public void Call(string name, List<string> names, List<object> values, ISink sink)
		{
			name = name.Replace("[", "").Replace("]", "");
			name = name.Substring(name.LastIndexOf('.') + 1);
			Proc pr;
			if (!procs.TryGetValue(name, out pr))
			{
				var f0 = new Frame();
				f0.Types["n"] = "nvarchar";
				f0.Values["n"] = name;
				var r = Sql("SELECT body FROM tsql_procs WHERE name = @n", f0, true);
				if (r.Count == 0)
					throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
				pr = new Parser(this, (string)r[0][0], null).ProcDef();
				procs[name] = pr;
			}
			var f = new Frame { Sink = sink, Types = new Dictionary<string, string>(pr.Vars) };
			// A parameter with no default that the call leaves out stays null here, whereas SQL
			// Server rejects the call with error 201.
			foreach (var d in pr.Params)
				f.Values[d.Name] = Convert(d.Default, d.Type);
			for (int i = 0; i < values.Count; i++)
			{
				// Surplus positional arguments get the empty name and fail with error 8145, where
				// SQL Server reports too many arguments with 8144.
				string n = names[i] ?? (i < pr.Params.Count ? pr.Params[i].Name : "");
				if (!f.Types.ContainsKey(n))
					throw new SqlError(8145, "@" + n + " is not a parameter for procedure " + pr.Name + ".");
				f.Values[n] = Convert(values[i], f.Types[n]);
			}
			Run(pr.Body, f);
		}

		bool Run(List<Stmt> list, Frame f)
		{
			foreach (var s in list)
				if (Run(s, f))
					return true;
			return false;
		}

		bool Run(Stmt s, Frame f)
		{
			switch (s.Kind)
			{
				case "select":
					var rows = Sql(s.Sql, f, true);
					if (f.Sink != null)
						f.Sink.Rows(s.Cols, rows);
					break;
				case "dml":
					long n = (long)Sql(s.Sql, f, false)[0][0];
					if (f.Sink != null)
						f.Sink.Count(n, s.Cmd);
					break;
				case "ddl":
					Sql(s.Sql, f, false);
					LoadTables();
					break;
				case "declare":
					f.Values[s.Name] = s.Sql == null ? null : Convert(Scalar(s.Sql, f), s.Type);
					break;
				case "set":
					f.Values[s.Name] = Convert(Scalar(s.Sql, f), f.Types[s.Name]);
					break;
				case "assign":
					var r = Sql(s.Sql, f, true);
					if (r.Count > 0)
						for (int i = 0; i < s.Vars.Count; i++)
							f.Values[s.Vars[i]] = Convert(r[r.Count - 1][i], f.Types[s.Vars[i]]);
					break;
				case "if":
					var c = Scalar(s.Sql, f);
					if (c is long && (long)c != 0)
						return Run(s.Then, f);
					return s.Else != null && Run(s.Else, f);
				case "block":
					return Run(s.Body, f);
				case "exec":
					var text = Scalar(s.Sql, f);
					if (text != null)
						Batch(ToStr(text), new Frame { Sink = f.Sink });
					break;
				case "call":
					var args = s.Sql == null ? new object[0] : Sql(s.Sql, f, true)[0];
					Call(s.Name, s.ArgNames, new List<object>(args), f.Sink);
					break;
				case "return":
					return true;
				case "proc":
					var fp = new Frame();
					fp.Types["n"] = fp.Types["b"] = "nvarchar";
					fp.Values["n"] = s.Name;
					fp.Values["b"] = s.Sql;
					Sql("INSERT OR REPLACE INTO tsql_procs (name, body) VALUES (@n, @b)", fp, false);
					procs.Remove(s.Name);
					break;
			}
			return false;
		}

		static object Clean(object v)
		{
			if (v == null || v is DBNull)
				return null;
			if (v is int || v is short || v is byte)
				return System.Convert.ToInt64(v);
			if (v is float || v is decimal)
				return System.Convert.ToDouble(v);
			return v;
		}

		public static object Convert(object v, string type)
		{
			v = Clean(v);
			if (v == null)
				return null;
			switch (Parser.Base(type))
			{
				case "int": case "bigint": case "smallint": case "tinyint":
					return ToInt(v);
				case "bit":
					return ToBit(v);
				case "datetime": case "smalldatetime": case "date":
					return ToDate(v);
				case "float": case "real": case "decimal": case "numeric": case "money":
					return ToNum(v);
			}
			if (Parser.IsStr(type))
				return ToStr(v);
			if (v is bool)
				return (bool)v ? 1L : 0L;
			if (v is DateTime)
				return Fmt((DateTime)v);
			return v;
		}

		static SqlError Fail(object v, string type)
		{
			return new SqlError(245, "Conversion failed when converting the nvarchar value '" + v + "' to data type " + type + ".");
		}

		/// <summary>
		/// Results are 64-bit with no range check, so a value past the int or tinyint range passes
		/// here, unlike SQL Server, which raises an arithmetic overflow.
		/// </summary>
		public static object ToInt(object v)
		{
			v = Clean(v);
			if (v == null || v is long)
				return v;
			if (v is bool)
				return (bool)v ? 1L : 0L;
			if (v is double)
				return (long)(double)v;
			string s = ToStr(v).Trim();
			long r;
			if (s == "")
				return 0L;
			if (long.TryParse(s, NumberStyles.AllowLeadingSign, Inv, out r))
				return r;
			throw Fail(s, "int");
		}

		public static object ToBit(object v)
		{
			v = Clean(v);
			if (v == null)
				return null;
			if (v is bool)
				return (bool)v ? 1L : 0L;
			if (v is long || v is double)
				return System.Convert.ToDouble(v) != 0 ? 1L : 0L;
			string s = ToStr(v).Trim();
			double d;
			if (s == "" || s.Equals("false", StringComparison.OrdinalIgnoreCase))
				return 0L;
			if (s.Equals("true", StringComparison.OrdinalIgnoreCase))
				return 1L;
			if (double.TryParse(s, NumberStyles.Float, Inv, out d))
				return d != 0 ? 1L : 0L;
			throw Fail(s, "bit");
		}

		public static object ToNum(object v)
		{
			v = Clean(v);
			if (v == null || v is double)
				return v;
			if (v is long)
				return (double)(long)v;
			string s = ToStr(v).Trim();
			double d;
			if (s == "")
				return 0.0;
			if (double.TryParse(s, NumberStyles.Float, Inv, out d))
				return d;
			throw Fail(s, "float");
		}

		public static object ToDate(object v)
		{
			v = Clean(v);
			if (v == null)
				return null;
			if (v is DateTime)
				return Fmt((DateTime)v);
			if (v is long || v is double)
				return Fmt(new DateTime(1900, 1, 1).AddDays(System.Convert.ToDouble(v)));
			return Fmt(ParseDate(ToStr(v)));
		}

		public static string ToStr(object v)
		{
			v = Clean(v);
			if (v == null)
				return null;
			if (v is string)
				return (string)v;
			if (v is bool)
				return (bool)v ? "1" : "0";
			if (v is DateTime)
				return Fmt((DateTime)v);
			if (v is byte[])
				return System.Text.Encoding.Unicode.GetString((byte[])v);
			return System.Convert.ToString(v, Inv);
		}

		/// <summary>
		/// Dates are held and turned into text only in this layout, so converting a datetime to a
		/// string yields it, unlike SQL Server, whose default style spells the month and uses AM or
		/// PM.
		/// </summary>
		public static string Fmt(DateTime d)
		{
			return d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
		}

		public static DateTime ParseDate(string s)
		{
			s = s.Trim();
			DateTime d;
			if (s == "")
				return new DateTime(1900, 1, 1);
			if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.AllowWhiteSpaces, out d))
				return d;
			throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
		}

		static object AddValues(object a, object b)
		{
			a = Clean(a);
			b = Clean(b);
			if (a == null || b == null)
				return null;
			if (a is string && b is string)
				return (string)a + (string)b;
			if (a is double || b is double)
				return (double)ToNum(a) + (double)ToNum(b);
			return (long)ToInt(a) + (long)ToInt(b);
		}

		static object DatePart(string part, object v)
		{
			v = ToDate(v);
			if (v == null)
				return null;
			var d = ParseDate((string)v);
			switch (part)
			{
				case "year": case "yy": case "yyyy":
					return (long)d.Year;
				case "month": case "mm": case "m":
					return (long)d.Month;
				case "day": case "dd": case "d":
					return (long)d.Day;
				case "hour": case "hh":
					return (long)d.Hour;
				case "minute": case "mi": case "n":
					return (long)d.Minute;
				case "second": case "ss": case "s":
					return (long)d.Second;
				// Sunday is always 1 here, while SQL Server counts from SET DATEFIRST and matches
				// this only when that setting is 7.
				case "weekday": case "dw":
					return (long)d.DayOfWeek + 1;
				case "dayofyear": case "dy": case "y":
					return (long)d.DayOfYear;
			}
			// Parts such as quarter, week or millisecond fail here, though SQL Server accepts
			// them.
			throw new SqlError(155, "'" + part + "' is not a recognized datepart option.");
		}

		/// <summary>
		/// A case-insensitive substring test in which every space-separated word must occur, with
		/// quotes, * and % dropped; it needs no full-text index and treats OR, AND or NEAR as plain
		/// words to find, unlike SQL Server's CONTAINS.
		/// </summary>
		static object Contains(object text, object words)
		{
			string s = ToStr(text), w = ToStr(words);
			if (s == null || w == null)
				return 0L;
			foreach (string word in w.Replace("\"", " ").Replace("*", " ").Replace("%", " ").Split(' '))
				if (word != "" && s.IndexOf(word, StringComparison.OrdinalIgnoreCase) < 0)
					return 0L;
			return 1L;
		}
	}
}
