// Part of the SQL Server stand-in (see Program.cs): T-SQL read and rewritten for SQLite.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServer
{
	class SqlError : Exception
	{
		public int Number;

		public SqlError(int number, string message) : base(message)
		{
			Number = number;
		}
	}

	class Tok
	{
		public char K;
		public string S;
		public bool Q;
		public int Pos;
	}

	class Col
	{
		public string Name;
		public string Type;
		public bool Ident;
	}

	class Source
	{
		public string Alias;
		public string Table;
		public List<Col> Cols;
	}

	class Scope
	{
		public List<Source> Sources = new List<Source>();
		public List<Col> Items;
		public bool Order;
	}

	class X
	{
		public string S;
		public string T;
		public string Name;

		public X(string s, string t)
		{
			S = s;
			T = t;
		}
	}

	class Stmt
	{
		public string Kind;
		public string Sql;
		public int Cmd;
		public string Name;
		public string Type;
		public List<Col> Cols;
		public List<string> Vars;
		public List<Stmt> Body;
		public Stmt Then;
		public Stmt Else;
		public List<string> ArgNames;
	}

	class PDef
	{
		public string Name;
		public string Type;
		public object Default;
	}

	class Proc
	{
		public string Name;
		public List<PDef> Params = new List<PDef>();
		public List<Stmt> Body;
		public Dictionary<string, string> Vars;
	}

	// Reads the T-SQL that the site sends and writes the same statements for SQLite, with the
	// T-SQL type of every expression, so that result columns, `+` and comparisons behave as on SQL Server.
	class Parser
	{
		static readonly HashSet<string> Reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
			"select", "from", "where", "group", "order", "having", "union", "join", "inner", "left", "right", "full",
			"outer", "cross", "on", "and", "or", "not", "set", "values", "as", "when", "then", "else", "end", "insert",
			"update", "delete", "declare", "if", "begin", "exec", "execute", "return", "create", "while", "into", "is",
			"in", "like", "between", "with", "top", "distinct", "case", "by", "asc", "desc", "null", "exists", "go" };
		static readonly HashSet<string> Starts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
			"select", "insert", "update", "delete", "declare", "set", "if", "begin", "end", "exec", "execute", "return",
			"create", "while", "else", "where", "group", "order", "having", "union" };

		Engine db;
		string src;
		List<Tok> t;
		int p;
		List<Scope> scopes = new List<Scope>();
		public Dictionary<string, string> Vars;

		public Parser(Engine db, string sql, Dictionary<string, string> vars)
		{
			this.db = db;
			src = sql;
			t = Read(sql);
			Vars = vars ?? new Dictionary<string, string>();
		}

		public static List<Tok> Read(string s)
		{
			var r = new List<Tok>();
			int i = 0, n = s.Length;
			while (true)
			{
				while (i < n && char.IsWhiteSpace(s[i]))
					i++;
				if (i >= n)
					break;
				char c = s[i];
				int st = i;
				if (c == '-' && i + 1 < n && s[i + 1] == '-')
				{
					while (i < n && s[i] != '\n')
						i++;
					continue;
				}
				if (c == '/' && i + 1 < n && s[i + 1] == '*')
				{
					int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = e < 0 ? n : e + 2;
					continue;
				}
				if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'')
				{
					i++;
					c = '\'';
				}
				if (c == '\'' || c == '[' || c == '"')
				{
					char close = c == '[' ? ']' : c;
					var sb = new StringBuilder();
					i++;
					while (true)
					{
						if (i >= n)
							throw new SqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.");
						if (s[i] == close)
						{
							if (i + 1 < n && s[i + 1] == close)
							{
								sb.Append(close);
								i += 2;
								continue;
							}
							i++;
							break;
						}
						sb.Append(s[i++]);
					}
					r.Add(new Tok { K = c == '\'' ? 's' : 'w', S = sb.ToString(), Q = c != '\'', Pos = st });
				}
				else if (c == '@' || c == '#' || c == '_' || char.IsLetter(c))
				{
					i++;
					while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$'))
						i++;
					r.Add(new Tok { K = c == '@' ? 'v' : 'w', S = s.Substring(st, i - st), Pos = st });
				}
				else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
				{
					while (i < n && (char.IsDigit(s[i]) || s[i] == '.'))
						i++;
					r.Add(new Tok { K = 'n', S = s.Substring(st, i - st), Pos = st });
				}
				else
				{
					string two = i + 1 < n ? s.Substring(i, 2) : "";
					i += two == "<>" || two == "!=" || two == "<=" || two == ">=" || two == "!<" || two == "!>" ? 2 : 1;
					r.Add(new Tok { K = 'p', S = s.Substring(st, i - st), Pos = st });
				}
			}
			r.Add(new Tok { K = 'e', S = "", Pos = n });
			return r;
		}

		Tok Peek(int k = 0)
		{
			return t[Math.Min(p + k, t.Count - 1)];
		}

		bool Is(string w, int k = 0)
		{
			var x = Peek(k);
			return x.K == 'w' && !x.Q && string.Equals(x.S, w, StringComparison.OrdinalIgnoreCase);
		}

		bool IsP(string s, int k = 0)
		{
			var x = Peek(k);
			return x.K == 'p' && x.S == s;
		}

		bool Accept(string w)
		{
			if (!Is(w))
				return false;
			p++;
			return true;
		}

		bool AcceptP(string s)
		{
			if (!IsP(s))
				return false;
			p++;
			return true;
		}

		void Expect(string w)
		{
			if (!Accept(w))
				throw Bad();
		}

		void ExpectP(string s)
		{
			if (!AcceptP(s))
				throw Bad();
		}

		SqlError Bad()
		{
			var x = Peek();
			if (x.K == 'e' && p > 0)
				x = t[p - 1];
			return new SqlError(102, "Incorrect syntax near '" + x.S + "'.");
		}

		bool Keyword(Tok x)
		{
			return x.K == 'w' && !x.Q && Reserved.Contains(x.S);
		}

		string Word()
		{
			var x = Peek();
			if (x.K != 'w' || Keyword(x))
				throw Bad();
			p++;
			return x.S;
		}

		string TableName()
		{
			string n = Word();
			while (AcceptP("."))
				n = Word();
			return n;
		}

		public static string Q(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}

		public static string Lit(string s)
		{
			return "'" + s.Replace("'", "''") + "'";
		}

		public static string VarName(string s)
		{
			return s.Substring(1).ToLowerInvariant();
		}

		public static string Base(string type)
		{
			if (type == null)
				return "";
			int i = type.IndexOf('(');
			return (i < 0 ? type : type.Substring(0, i)).Trim().ToLowerInvariant();
		}

		public static bool IsStr(string type)
		{
			switch (Base(type))
			{
				case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text": case "sysname":
					return true;
			}
			return false;
		}

		public static bool IsNum(string type)
		{
			switch (Base(type))
			{
				case "int": case "bigint": case "smallint": case "tinyint": case "bit": case "float": case "real":
				case "decimal": case "numeric": case "money":
					return true;
			}
			return false;
		}

		static bool Known(string type)
		{
			return type != "" && type != "null" && type != "bool";
		}

		public List<Stmt> Batch()
		{
			var r = new List<Stmt>();
			while (true)
			{
				while (AcceptP(";"))
				{
				}
				if (Peek().K == 'e')
					return r;
				r.Add(Statement());
			}
		}

		Stmt Statement()
		{
			if (Is("select"))
				return SelectQ();
			if (Is("insert"))
				return Insert();
			if (Is("update"))
				return Update();
			if (Is("delete"))
				return Delete();
			if (Accept("declare"))
			{
				var b = new Stmt { Kind = "block", Body = new List<Stmt>() };
				do
				{
					var v = Peek();
					if (v.K != 'v')
						throw Bad();
					p++;
					Accept("as");
					var d = new Stmt { Kind = "declare", Name = VarName(v.S), Type = Type() };
					Vars[d.Name] = d.Type;
					if (AcceptP("="))
						d.Sql = "SELECT " + Assign(Expr(), d.Type).S;
					b.Body.Add(d);
				} while (AcceptP(","));
				return b;
			}
			if (Accept("set"))
			{
				var v = Peek();
				if (v.K == 'v')
				{
					p++;
					string name = VarName(v.S);
					if (!Vars.ContainsKey(name))
						throw new SqlError(137, "Must declare the scalar variable \"" + v.S + "\".");
					ExpectP("=");
					return new Stmt { Kind = "set", Name = name, Sql = "SELECT " + Assign(Expr(), Vars[name]).S };
				}
				// SET options such as NOCOUNT are skipped as no-ops, so row counts still reach the
				// sink, unlike SQL Server, where SET NOCOUNT ON suppresses them.
				Word();
				if (Peek().K == 'w' || Peek().K == 'n')
					p++;
				return new Stmt { Kind = "nop" };
			}
			if (Accept("if"))
			{
				var s = new Stmt { Kind = "if", Sql = "SELECT CASE WHEN " + Expr().S + " THEN 1 ELSE 0 END" };
				s.Then = Statement();
				while (AcceptP(";"))
				{
				}
				if (Accept("else"))
					s.Else = Statement();
				return s;
			}
			if (Accept("begin"))
			{
				var b = new Stmt { Kind = "block", Body = new List<Stmt>() };
				while (!Accept("end"))
				{
					if (AcceptP(";"))
						continue;
					if (Peek().K == 'e')
						throw Bad();
					b.Body.Add(Statement());
				}
				return b;
			}
			if (Accept("exec") || Accept("execute"))
			{
				if (AcceptP("("))
				{
					var x = Expr();
					ExpectP(")");
					return new Stmt { Kind = "exec", Sql = "SELECT " + x.S };
				}
				var c = new Stmt { Kind = "call", Name = TableName(), Vars = new List<string>(), ArgNames = new List<string>() };
				var args = new List<string>();
				var e = Peek();
				if (e.K == 'e' || e.K == 'p' || (e.K == 'w' && Starts.Contains(e.S) && !e.Q))
					return c;
				do
				{
					string name = null;
					if (Peek().K == 'v' && IsP("=", 1))
					{
						name = VarName(Peek().S);
						p += 2;
					}
					var a = Peek();
					string v;
					if (a.K == 'w' && !Keyword(a) && (IsP(",", 1) || Peek(1).K == 'e' || IsP(";", 1) || Peek(1).K == 'w'))
					{
						p++;
						v = Lit(a.S);
					}
					else
						v = Expr().S;
					// OUTPUT is accepted, but no value is ever written back into the caller's
					// variable, unlike SQL Server.
					Accept("output");
					args.Add(v);
					c.ArgNames.Add(name);
				} while (AcceptP(","));
				c.Sql = "SELECT " + string.Join(", ", args);
				return c;
			}
			if (Accept("return"))
			{
				// A RETURN value is parsed and discarded, so a procedure never hands a status code
				// back, unlike SQL Server.
				if (Peek().K == 'n' || Peek().K == 'v')
					Expr();
				return new Stmt { Kind = "return" };
			}
			if (Is("create"))
			{
				if (Is("table", 1))
					return CreateTable();
				// CREATE of anything other than a table or a procedure, such as a view or an
				// index, fails here with syntax error 102.
				string text = src.Substring(Peek().Pos);
				var pr = new Parser(db, text, null).ProcDef();
				p = t.Count - 1;
				return new Stmt { Kind = "proc", Name = pr.Name, Sql = text };
			}
			throw Bad();
		}

		string Type()
		{
			string ty = Word().ToLowerInvariant();
			if (AcceptP("("))
			{
				var sb = new StringBuilder(ty + "(");
				while (!AcceptP(")"))
				{
					if (Peek().K == 'e')
						throw Bad();
					sb.Append(Peek().S.ToLowerInvariant());
					p++;
				}
				ty = sb.Append(')').ToString();
			}
			return ty;
		}

		public Proc ProcDef()
		{
			Expect("create");
			if (!Accept("proc"))
				Expect("procedure");
			var pr = new Proc { Name = TableName() };
			bool paren = AcceptP("(");
			while (Peek().K == 'v')
			{
				var d = new PDef { Name = VarName(Peek().S) };
				p++;
				Accept("as");
				d.Type = Type();
				if (AcceptP("="))
				{
					bool neg = AcceptP("-");
					var v = Peek();
					p++;
					if (v.K == 's')
						d.Default = v.S;
					else if (v.K == 'n')
						d.Default = neg ? "-" + v.S : v.S;
					else if (!(v.K == 'w' && string.Equals(v.S, "null", StringComparison.OrdinalIgnoreCase)))
						throw Bad();
				}
				if (!Accept("output"))
					Accept("out");
				pr.Params.Add(d);
				Vars[d.Name] = d.Type;
				if (!AcceptP(","))
					break;
			}
			if (paren)
				ExpectP(")");
			Expect("as");
			pr.Body = Batch();
			pr.Vars = Vars;
			return pr;
		}

		public List<PDef> ParamDefs()
		{
			var r = new List<PDef>();
			while (Peek().K == 'v')
			{
				var d = new PDef { Name = VarName(Peek().S) };
				p++;
				Accept("as");
				d.Type = Type();
				if (!Accept("output"))
					Accept("out");
				r.Add(d);
				if (!AcceptP(","))
					break;
			}
			return r;
		}

		Stmt CreateTable()
		{
			p += 2;
			string name = TableName();
			ExpectP("(");
			var defs = new List<string>();
			do
			{
				// Table-level CONSTRAINT, PRIMARY KEY and UNIQUE clauses are skipped token by
				// token and never reach SQLite, so, unlike on SQL Server, they are not enforced.
				if (Is("constraint") || Is("primary") || Is("unique"))
				{
					int depth = 0;
					while (!(depth == 0 && (IsP(",") || IsP(")"))))
					{
						if (IsP("("))
							depth++;
						if (IsP(")"))
							depth--;
						if (Peek().K == 'e')
							throw Bad();
						p++;
					}
					continue;
				}
				string col = Word();
				string ty = Type();
				bool ident = false, notNull = false, pk = false;
				string def = null;
				while (true)
				{
					if (Accept("identity"))
					{
						ident = true;
						// Any seed and step in IDENTITY(...) are skipped; SQLite's AUTOINCREMENT
						// numbers from 1 upward in steps of 1, unlike SQL Server, which honours
						// them.
						if (AcceptP("("))
							while (!AcceptP(")"))
								p++;
					}
					else if (Accept("not"))
					{
						Expect("null");
						notNull = true;
					}
					else if (Accept("null"))
					{
					}
					else if (Accept("constraint"))
						Word();
					else if (Accept("primary"))
					{
						Expect("key");
						if (!Accept("clustered"))
							Accept("nonclustered");
						pk = true;
					}
					else if (Accept("default"))
					{
						var x = Unary();
						def = x.S == "tsql_now()" || x.S == "(tsql_now())" ? "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))" : "(" + x.S + ")";
					}
					else
						break;
				}
				// String columns get NOCASE, which folds only ASCII letters, so accented and other
				// non-ASCII letters still compare case-sensitively, unlike SQL Server under a
				// case-insensitive collation.
				if (ident)
					defs.Add(Q(col) + " INTEGER PRIMARY KEY AUTOINCREMENT");
				else
					defs.Add(Q(col) + " " + ty + (IsStr(ty) ? " COLLATE NOCASE" : "") + (notNull ? " NOT NULL" : "") + (def != null ? " DEFAULT " + def : "") + (pk ? " PRIMARY KEY" : ""));
			} while (AcceptP(","));
			ExpectP(")");
			return new Stmt { Kind = "ddl", Sql = "CREATE TABLE " + Q(name) + " (" + string.Join(", ", defs) + ")" };
		}

		List<Col> Table(string name)
		{
			var cols = db.Table(name);
			if (cols == null)
				throw new SqlError(208, "Invalid object name '" + name + "'.");
			return cols;
		}

		Col Column(List<Col> cols, string name)
		{
			foreach (var c in cols)
				if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
					return c;
			throw new SqlError(207, "Invalid column name '" + name + "'.");
		}

		Stmt Insert()
		{
			p++;
			Accept("into");
			string name = TableName();
			var cols = Table(name);
			var target = new List<Col>();
			if (AcceptP("("))
			{
				// An identity column may be named and given a value here, whereas SQL Server
				// refuses that unless IDENTITY_INSERT is ON.
				do
					target.Add(Column(cols, Word()));
				while (AcceptP(","));
				ExpectP(")");
			}
			else
				foreach (var c in cols)
					if (!c.Ident)
						target.Add(c);
			var names = new List<string>();
			foreach (var c in target)
				names.Add(Q(c.Name));
			string head = "INSERT INTO " + Q(name) + " (" + string.Join(", ", names) + ") ";
			if (Is("select"))
				return new Stmt { Kind = "dml", Cmd = 0xC3, Sql = head + SelectQ().Sql };
			Expect("values");
			ExpectP("(");
			var vals = new List<string>();
			do
			{
				var x = Expr();
				if (vals.Count >= target.Count)
					throw new SqlError(110, "There are fewer columns in the INSERT statement than values specified in the VALUES clause.");
				vals.Add(Assign(x, target[vals.Count].Type).S);
			} while (AcceptP(","));
			ExpectP(")");
			if (vals.Count < target.Count)
				throw new SqlError(109, "There are more columns in the INSERT statement than values specified in the VALUES clause.");
			return new Stmt { Kind = "dml", Cmd = 0xC3, Sql = head + "VALUES (" + string.Join(", ", vals) + ")" };
		}

		Stmt Update()
		{
			p++;
			string name = TableName();
			var sc = new Scope();
			sc.Sources.Add(new Source { Table = name, Cols = Table(name) });
			scopes.Add(sc);
			Expect("set");
			var sets = new List<string>();
			do
			{
				string col = Word();
				while (AcceptP("."))
					col = Word();
				var c = Column(sc.Sources[0].Cols, col);
				ExpectP("=");
				sets.Add(Q(c.Name) + " = " + Assign(Expr(), c.Type).S);
			} while (AcceptP(","));
			string sql = "UPDATE " + Q(name) + " SET " + string.Join(", ", sets);
			if (Accept("where"))
				sql += " WHERE " + Expr().S;
			scopes.RemoveAt(scopes.Count - 1);
			return new Stmt { Kind = "dml", Cmd = 0xC5, Sql = sql };
		}

		Stmt Delete()
		{
			p++;
			Accept("from");
			string name = TableName();
			var sc = new Scope();
			sc.Sources.Add(new Source { Table = name, Cols = Table(name) });
			scopes.Add(sc);
			string sql = "DELETE FROM " + Q(name);
			if (Accept("where"))
				sql += " WHERE " + Expr().S;
			scopes.RemoveAt(scopes.Count - 1);
			return new Stmt { Kind = "dml", Cmd = 0xC4, Sql = sql };
		}

		int ScanFrom(int i)
		{
			int depth = 0;
			for (; i < t.Count; i++)
			{
				var x = t[i];
				if (x.K == 'e')
					return -1;
				if (x.K == 'p')
				{
					if (x.S == "(")
						depth++;
					else if (x.S == ")")
					{
						if (depth == 0)
							return -1;
						depth--;
					}
					else if (x.S == ";" && depth == 0)
						return -1;
				}
				else if (x.K == 'w' && !x.Q)
				{
					if (string.Equals(x.S, "case", StringComparison.OrdinalIgnoreCase))
						depth++;
					else if (depth > 0 && string.Equals(x.S, "end", StringComparison.OrdinalIgnoreCase))
						depth--;
					else if (depth == 0 && string.Equals(x.S, "from", StringComparison.OrdinalIgnoreCase))
						return i;
					else if (depth == 0 && Starts.Contains(x.S))
						return -1;
				}
			}
			return -1;
		}

		Stmt SelectQ()
		{
			Expect("select");
			bool distinct = Accept("distinct");
			if (!distinct)
				Accept("all");
			string limit = null;
			if (Accept("top"))
			{
				if (AcceptP("("))
				{
					limit = Expr().S;
					ExpectP(")");
				}
				else if (Peek().K == 'n')
					limit = t[p++].S;
				else
					throw Bad();
			}
			var sc = new Scope();
			scopes.Add(sc);
			int listAt = p, fromAt = ScanFrom(p), end = -1;
			string from = null;
			if (fromAt >= 0)
			{
				p = fromAt + 1;
				from = FromList(sc);
				end = p;
				p = listAt;
			}
			var items = new List<string>();
			var cols = new List<Col>();
			List<string> assign = null;
			do
			{
				if (IsP("*"))
				{
					p++;
					items.Add("*");
					foreach (var s in sc.Sources)
						cols.AddRange(s.Cols);
				}
				else if (Peek().K == 'w' && IsP(".", 1) && IsP("*", 2))
				{
					var s = FindSource(Peek().S);
					p += 3;
					items.Add(Q(s.Alias ?? s.Table) + ".*");
					cols.AddRange(s.Cols);
				}
				else if (Peek().K == 'v' && IsP("=", 1))
				{
					string v = VarName(Peek().S);
					if (!Vars.ContainsKey(v))
						throw new SqlError(137, "Must declare the scalar variable \"" + Peek().S + "\".");
					p += 2;
					assign = assign ?? new List<string>();
					assign.Add(v);
					items.Add(Expr().S);
				}
				else
				{
					var x = Expr();
					string name = x.Name ?? "";
					if (Accept("as"))
					{
						var a = Peek();
						if (a.K != 'w' && a.K != 's')
							throw Bad();
						p++;
						name = a.S;
					}
					else if ((Peek().K == 'w' && !Keyword(Peek())) || Peek().K == 's')
						name = t[p++].S;
					items.Add(name != "" ? x.S + " AS " + Q(name) : x.S);
					cols.Add(new Col { Name = name, Type = x.T });
				}
			} while (AcceptP(","));
			sc.Items = cols;
			if (fromAt >= 0)
			{
				if (p != fromAt)
					throw Bad();
				p = end;
			}
			var sql = new StringBuilder("SELECT " + (distinct ? "DISTINCT " : "") + string.Join(", ", items));
			if (from != null)
				sql.Append(" FROM " + from);
			if (Accept("where"))
				sql.Append(" WHERE " + Expr().S);
			if (Accept("group"))
			{
				Expect("by");
				sql.Append(" GROUP BY " + List());
			}
			if (Accept("having"))
				sql.Append(" HAVING " + Expr().S);
			if (Accept("order"))
			{
				Expect("by");
				sql.Append(" ORDER BY " + OrderItems(sc));
			}
			if (limit != null)
				sql.Append(" LIMIT " + limit);
			scopes.RemoveAt(scopes.Count - 1);
			if (assign != null)
				return new Stmt { Kind = "assign", Sql = sql.ToString(), Vars = assign };
			return new Stmt { Kind = "select", Cmd = 0xC1, Sql = sql.ToString(), Cols = cols };
		}

		string List()
		{
			var r = new List<string>();
			do
				r.Add(Expr().S);
			while (AcceptP(","));
			return string.Join(", ", r);
		}

		string OrderItems(Scope sc)
		{
			sc.Order = true;
			var r = new List<string>();
			do
			{
				string s = Expr().S;
				if (Accept("desc"))
					s += " DESC";
				else
					Accept("asc");
				r.Add(s);
			} while (AcceptP(","));
			sc.Order = false;
			return string.Join(", ", r);
		}

		string FromList(Scope sc)
		{
			var sql = new StringBuilder(Src(sc));
			while (true)
			{
				if (AcceptP(","))
					sql.Append(", " + Src(sc));
				else if (Is("join") || Is("inner") || Is("left") || Is("cross"))
				{
					string kind = "INNER";
					if (Accept("left"))
					{
						Accept("outer");
						kind = "LEFT";
					}
					else if (Accept("cross"))
						kind = "CROSS";
					else
						Accept("inner");
					Expect("join");
					sql.Append(" " + kind + " JOIN " + Src(sc));
					if (kind != "CROSS")
					{
						Expect("on");
						sql.Append(" ON " + Expr().S);
					}
				}
				else
					return sql.ToString();
			}
		}

		string Src(Scope sc)
		{
			var s = new Source();
			string sql;
			if (AcceptP("("))
			{
				var q = SelectQ();
				ExpectP(")");
				s.Cols = q.Cols;
				sql = "(" + q.Sql + ")";
			}
			else
			{
				s.Table = TableName();
				s.Cols = Table(s.Table);
				sql = Q(s.Table);
			}
			if (Accept("as") || (Peek().K == 'w' && !Keyword(Peek())))
				s.Alias = Word();
			if (s.Alias == null && s.Table == null)
				throw Bad();
			if (s.Alias != null)
				sql += " AS " + Q(s.Alias);
			sc.Sources.Add(s);
			return sql;
		}

		Source FindSource(string name)
		{
			for (int i = scopes.Count - 1; i >= 0; i--)
				foreach (var s in scopes[i].Sources)
					if (string.Equals(s.Alias ?? s.Table, name, StringComparison.OrdinalIgnoreCase) || (s.Alias != null && string.Equals(s.Table, name, StringComparison.OrdinalIgnoreCase)))
						return s;
			throw new SqlError(4104, "The multi-part identifier \"" + name + "\" could not be bound.");
		}

		X ColumnRef(string q, string name)
		{
			if (q != null)
			{
				var s = FindSource(q);
				foreach (var c in s.Cols)
					if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
						return new X(Q(q) + "." + Q(name), c.Type) { Name = name };
				throw new SqlError(207, "Invalid column name '" + name + "'.");
			}
			for (int i = scopes.Count - 1; i >= 0; i--)
			{
				var sc = scopes[i];
				if (sc.Order && sc.Items != null)
					foreach (var c in sc.Items)
						if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
							return new X(Q(name), c.Type) { Name = name };
				foreach (var s in sc.Sources)
					foreach (var c in s.Cols)
						if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
							return new X(Q(name), c.Type) { Name = name };
			}
			throw new SqlError(207, "Invalid column name '" + name + "'.");
		}

		public X Expr()
		{
			var l = And();
			while (Accept("or"))
				l = new X("(" + l.S + " OR " + And().S + ")", "bool");
			return l;
		}

		X And()
		{
			var l = Not();
			while (Accept("and"))
				l = new X("(" + l.S + " AND " + Not().S + ")", "bool");
			return l;
		}

		X Not()
		{
			if (Accept("not"))
				return new X("(NOT " + Not().S + ")", "bool");
			return Pred();
		}

		X Pred()
		{
			if (Accept("exists"))
			{
				ExpectP("(");
				var q = SelectQ();
				ExpectP(")");
				return new X("EXISTS (" + q.Sql + ")", "bool");
			}
			var l = Add();
			var o = Peek();
			if (o.K == 'p' && (o.S == "=" || o.S == "<>" || o.S == "!=" || o.S == "<" || o.S == ">" || o.S == "<=" || o.S == ">=" || o.S == "!<" || o.S == "!>"))
			{
				p++;
				string op = o.S == "!=" ? "<>" : o.S == "!<" ? ">=" : o.S == "!>" ? "<=" : o.S;
				var r = Add();
				Coerce(ref l, ref r);
				// Trailing spaces count in this comparison, unlike SQL Server, which pads the
				// shorter string so that 'a' equals 'a '.
				return new X("(" + l.S + " " + op + " " + r.S + (IsStr(l.T) && IsStr(r.T) ? " COLLATE NOCASE" : "") + ")", "bool");
			}
			bool not = Accept("not");
			string n = not ? " NOT" : "";
			if (Accept("like"))
			{
				// SQLite's LIKE knows only % and _ and folds case only for ASCII letters, so
				// bracket classes such as [a-c] are matched as literal text, unlike SQL Server.
				string s = "(" + l.S + n + " LIKE " + Add().S;
				if (Accept("escape"))
					s += " ESCAPE " + Add().S;
				return new X(s + ")", "bool");
			}
			if (Accept("in"))
			{
				ExpectP("(");
				string s;
				if (Is("select"))
					s = SelectQ().Sql;
				else
				{
					var r = new List<string>();
					do
					{
						var x = Add();
						var y = l;
						Coerce(ref y, ref x);
						r.Add(x.S);
					} while (AcceptP(","));
					s = string.Join(", ", r);
				}
				ExpectP(")");
				return new X("(" + l.S + n + " IN (" + s + "))", "bool");
			}
			if (Accept("between"))
			{
				var a = Add();
				Expect("and");
				var b = Add();
				var l2 = l;
				Coerce(ref l, ref a);
				Coerce(ref l2, ref b);
				return new X("(" + l.S + n + " BETWEEN " + a.S + " AND " + b.S + ")", "bool");
			}
			if (not)
				throw Bad();
			if (Accept("is"))
			{
				bool isNot = Accept("not");
				Expect("null");
				return new X("(" + l.S + (isNot ? " IS NOT NULL)" : " IS NULL)"), "bool");
			}
			return l;
		}

		static void Coerce(ref X l, ref X r)
		{
			if (IsStr(l.T) && Known(r.T) && !IsStr(r.T))
				l = Conv(l, r.T);
			else if (IsStr(r.T) && Known(l.T) && !IsStr(l.T))
				r = Conv(r, l.T);
		}

		public static X Conv(X x, string type)
		{
			string b = Base(type);
			if (Base(x.T) == b || x.T == "null")
				return new X(x.S, type);
			switch (b)
			{
				case "int": case "bigint": case "smallint": case "tinyint":
					return new X("tsql_int(" + x.S + ")", type);
				case "bit":
					return new X("tsql_bit(" + x.S + ")", type);
				case "datetime": case "smalldatetime": case "date":
					return new X("tsql_dt(" + x.S + ")", type);
				case "float": case "real": case "decimal": case "numeric": case "money":
					return new X("tsql_num(" + x.S + ")", type);
			}
			if (IsStr(type))
				return new X(IsStr(x.T) ? x.S : "tsql_str(" + x.S + ")", type);
			return new X(x.S, type);
		}

		static X Assign(X x, string type)
		{
			if (IsStr(type) && IsStr(x.T))
				return x;
			if (Base(type) == "int" && (Base(x.T) == "bit" || Base(x.T) == "bigint"))
				return x;
			return Conv(x, type);
		}

		X Add()
		{
			var l = Mul();
			while (true)
			{
				if (AcceptP("+"))
					l = Plus(l, Mul());
				else if (IsP("-") || IsP("&") || IsP("|") || IsP("^"))
				{
					string op = t[p++].S;
					var r = Mul();
					l = new X("(" + Num(l).S + " " + op + " " + Num(r).S + ")", Arith(l, r));
				}
				else
					return l;
			}
		}

		static X Num(X x)
		{
			return IsStr(x.T) ? Conv(x, "int") : x;
		}

		static string Arith(X l, X r)
		{
			string a = Base(l.T), b = Base(r.T);
			// Decimal, numeric and money results are typed float and computed as SQLite doubles,
			// as are decimal literals in Primary, so sums can carry binary rounding that SQL
			// Server's exact decimal arithmetic does not.
			if (a == "float" || b == "float" || a == "decimal" || b == "decimal" || a == "numeric" || b == "numeric" || a == "real" || b == "real" || a == "money" || b == "money")
				return "float";
			if (a == "bigint" || b == "bigint")
				return "bigint";
			if (a == "datetime" || b == "datetime")
				return "datetime";
			return "int";
		}

		static X Plus(X l, X r)
		{
			bool ls = IsStr(l.T), rs = IsStr(r.T);
			if ((ls && (rs || r.T == "null")) || (rs && l.T == "null"))
				return new X("(" + l.S + " || " + r.S + ")", "nvarchar(4000)");
			if (ls && IsNum(r.T))
				l = Conv(l, r.T);
			else if (rs && IsNum(l.T))
				r = Conv(r, l.T);
			if (IsNum(l.T) && IsNum(r.T))
				return new X("(" + l.S + " + " + r.S + ")", Arith(l, r));
			return new X("tsql_add(" + l.S + ", " + r.S + ")", ls || rs ? "nvarchar(4000)" : "");
		}

		X Mul()
		{
			var l = Unary();
			while (IsP("*") || IsP("/") || IsP("%"))
			{
				string op = t[p++].S;
				var r = Unary();
				l = new X("(" + Num(l).S + " " + op + " " + Num(r).S + ")", Arith(l, r));
			}
			return l;
		}

		X Unary()
		{
			if (AcceptP("-"))
			{
				var x = Unary();
				return new X("(-" + Num(x).S + ")", IsStr(x.T) ? "int" : x.T);
			}
			if (AcceptP("+"))
				return Unary();
			if (AcceptP("~"))
			{
				var x = Unary();
				return new X("(~" + x.S + ")", x.T);
			}
			return Primary();
		}

		X Primary()
		{
			var k = Peek();
			if (k.K == 'n')
			{
				p++;
				long v;
				if (k.S.Contains("."))
					return new X(k.S, "float");
				if (!long.TryParse(k.S, out v))
					throw Bad();
				// Integer literals above the int range are typed bigint here, where SQL Server
				// types them as numeric.
				return new X(k.S, v > int.MaxValue ? "bigint" : "int");
			}
			if (k.K == 's')
			{
				p++;
				return new X(Lit(k.S), "nvarchar(4000)");
			}
			if (k.K == 'v')
			{
				p++;
				string name = VarName(k.S);
				string type;
				if (!Vars.TryGetValue(name, out type))
					throw new SqlError(137, "Must declare the scalar variable \"" + k.S + "\".");
				return new X("@" + name, type);
			}
			if (AcceptP("("))
			{
				if (Is("select"))
				{
					var q = SelectQ();
					ExpectP(")");
					return new X("(" + q.Sql + ")", q.Cols.Count > 0 ? q.Cols[0].Type : "");
				}
				var x = Expr();
				ExpectP(")");
				return new X("(" + x.S + ")", x.T);
			}
			if (k.K == 'w' && !k.Q)
			{
				if (Accept("null"))
					return new X("NULL", "null");
				if (Is("case"))
					return Case();
				if (Accept("current_timestamp"))
					return new X("tsql_now()", "datetime");
				if (IsP("(", 1))
					return Func();
			}
			if (k.K != 'w' || Keyword(k))
				throw Bad();
			p++;
			if (AcceptP("."))
			{
				string q = k.S, name = Word();
				while (AcceptP("."))
				{
					q = name;
					name = Word();
				}
				return ColumnRef(q, name);
			}
			return ColumnRef(null, k.S);
		}

		X Case()
		{
			p++;
			var sb = new StringBuilder("CASE");
			X input = null;
			string type = "";
			if (!Is("when"))
			{
				input = Expr();
				sb.Append(" " + input.S);
			}
			while (Accept("when"))
			{
				var w = Expr();
				if (input != null)
				{
					var i = input;
					Coerce(ref i, ref w);
				}
				Expect("then");
				var th = Expr();
				if (!Known(type))
					type = th.T;
				sb.Append(" WHEN " + w.S + " THEN " + th.S);
			}
			if (Accept("else"))
			{
				var e = Expr();
				if (!Known(type))
					type = e.T;
				sb.Append(" ELSE " + e.S);
			}
			Expect("end");
			return new X(sb.Append(" END").ToString(), type);
		}

		List<X> Args()
		{
			var r = new List<X>();
			if (!IsP(")"))
				do
					r.Add(Expr());
				while (AcceptP(","));
			ExpectP(")");
			return r;
		}

		X Func()
		{
			string f = Peek().S.ToLowerInvariant();
			p += 2;
			List<X> a;
			switch (f)
			{
				case "count":
					if (AcceptP("*"))
					{
						ExpectP(")");
						return new X("count(*)", "int");
					}
					{
						bool d = Accept("distinct");
						var x = Expr();
						ExpectP(")");
						return new X("count(" + (d ? "DISTINCT " : "") + x.S + ")", "int");
					}
				case "sum": case "avg": case "max": case "min":
					{
						bool d = Accept("distinct");
						var x = Expr();
						ExpectP(")");
						string ty = x.T;
						if (f == "sum" || f == "avg")
							ty = IsStr(ty) ? "" : Base(ty) == "bit" || Base(ty) == "smallint" || Base(ty) == "tinyint" ? "int" : ty;
						return new X(f + "(" + (d ? "DISTINCT " : "") + x.S + ")", ty);
					}
				// ISNULL is handled as COALESCE: it accepts more than two arguments and takes the
				// type of the first argument whose type is known, whereas SQL Server's ISNULL
				// takes exactly two and uses the first argument's type.
				case "isnull": case "coalesce":
					{
						a = Args();
						if (a.Count < 2)
							throw Bad();
						string ty = "null";
						foreach (var x in a)
							if (!Known(ty) && x.T != "null")
								ty = x.T;
						var parts = new List<string>();
						foreach (var x in a)
							parts.Add(Known(ty) ? Assign(x, ty).S : x.S);
						return new X("coalesce(" + string.Join(", ", parts) + ")", ty);
					}
				case "convert":
					{
						string ty = Type();
						ExpectP(",");
						var x = Expr();
						// The style argument is parsed and ignored, unlike SQL Server, where it
						// chooses the date or number format of the result.
						if (AcceptP(","))
							Expr();
						ExpectP(")");
						return Conv(x, ty);
					}
				case "cast":
					{
						var x = Expr();
						Expect("as");
						string ty = Type();
						ExpectP(")");
						return Conv(x, ty);
					}
				case "getdate":
					ExpectP(")");
					return new X("tsql_now()", "datetime");
				case "year": case "month": case "day":
					a = Args();
					return new X("tsql_datepart('" + f + "', " + a[0].S + ")", "int");
				case "datepart":
					{
						string part = Word().ToLowerInvariant();
						ExpectP(",");
						var x = Expr();
						ExpectP(")");
						return new X("tsql_datepart(" + Lit(part) + ", " + x.S + ")", "int");
					}
				case "contains":
					a = Args();
					return new X("tsql_contains(" + a[0].S + ", " + a[1].S + ")", "bool");
				case "len":
					a = Args();
					return new X("length(rtrim(" + a[0].S + "))", "int");
				case "upper": case "lower": case "ltrim": case "rtrim": case "replace":
					a = Args();
					var s = new List<string>();
					foreach (var x in a)
						s.Add(x.S);
					return new X(f + "(" + string.Join(", ", s) + ")", "nvarchar(4000)");
				case "substring":
					a = Args();
					return new X("substr(" + a[0].S + ", " + a[1].S + ", " + a[2].S + ")", "nvarchar(4000)");
				case "row_number":
					{
						ExpectP(")");
						Expect("over");
						ExpectP("(");
						var sb = new StringBuilder();
						if (Accept("partition"))
						{
							Expect("by");
							sb.Append("PARTITION BY " + List() + " ");
						}
						Expect("order");
						Expect("by");
						sb.Append("ORDER BY " + OrderItems(new Scope()));
						ExpectP(")");
						return new X("ROW_NUMBER() OVER (" + sb + ")", "bigint");
					}
			}
			// Functions not handled above, such as DATEADD, DATEDIFF, CHARINDEX, LEFT or RIGHT,
			// fail with error 195 here, though SQL Server provides them.
			throw new SqlError(195, "'" + f + "' is not a recognized built-in function name.");
		}
	}
}
