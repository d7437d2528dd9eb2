// Part of the stand-in for SQL Server (see Program.cs): execution on SQLite, catalog of declared types,
// T-SQL helper functions, result typing.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

sealed class Param { public string Name; public int Index; public object V; public ValueKind C; }

sealed class ColDef { public string Table, Name, Type; public bool NotNull, Pk, Ident; }

sealed class Catalog
{
	public readonly Dictionary<string, List<ColDef>> Tables = new(StringComparer.OrdinalIgnoreCase);
	readonly Dictionary<string, ColDef> any = new(StringComparer.OrdinalIgnoreCase);
	static Catalog cur; static readonly object lk = new();

	public ColDef Find(string tb, string col) =>
		Tables.TryGetValue(tb, out var l) ? l.Find(c => c.Name.Equals(col, StringComparison.OrdinalIgnoreCase)) : null;
	public ColDef FindAny(string col) => any.GetValueOrDefault(col);
	public static void Invalidate() { lock (lk) cur = null; }

	public static Catalog Get(sqlite3 db)
	{
		lock (lk)
		{
			if (cur != null) return cur;
			var c = new Catalog();
			foreach (var r in Session.Query(db, "select m.name, p.name, p.type, p.\"notnull\", p.pk from sqlite_master m join pragma_table_info(m.name) p " +
				"where m.type='table' and m.name not like 'sqlite%' order by m.name, p.cid"))
			{
				var d = new ColDef { Table = (string)r[0], Name = (string)r[1], Type = (string)r[2], NotNull = (long)r[3] != 0, Pk = (long)r[4] != 0 };
				d.Ident = d.Pk && d.Type == "INTEGER";
				if (!c.Tables.TryGetValue(d.Table, out var l)) c.Tables[d.Table] = l = new List<ColDef>();
				l.Add(d); c.any.TryAdd(d.Name, d);
			}
			return cur = c;
		}
	}
}

// Dates are stored as 'yyyy-MM-dd HH:mm:ss[.fff]' text.
static class Dates
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	static readonly string[] Formats = (from d in new[] { "yyyy-M-d", "yyyy/M/d", "M/d/yyyy", "yyyy.M.d", "yyyyMMdd", "yyyy年M月d日" }
										from t in new[] { "", " H:m", " H:m:s", " H:m:s.FFFFFFF", "TH:m:s", "TH:m:s.FFFFFFF", " h:m:s tt", " h:m tt", " tt h:m:s", " tt h:m" }
										select d + t).ToArray();
	public static readonly Regex CanonRx = new(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d+)?$");
	public static readonly DateTime Base = new(1900, 1, 1);

	public static string Canon(DateTime d) => d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", Inv);

	public static bool TryParse(string s, out DateTime d)
	{
		s = s.Trim().Replace("上午", "AM").Replace("下午", "PM");
		if (s == "") { d = Base; return true; }
		return DateTime.TryParseExact(s, Formats, Inv, DateTimeStyles.AllowWhiteSpaces, out d) || DateTime.TryParse(s, Inv, DateTimeStyles.None, out d);
	}

	public static DateTime? From(object v) => v switch
	{
		string s => TryParse(s, out var d) ? d : null,
		long l => Base.AddDays(l),
		double x => Base.AddDays(x),
		DateTime dt => dt,
		_ => null
	};
}

static class Funcs
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	static object N(object v) => v is DBNull ? null : v;

	public static object Bit(object v) => Num(v, false, "bit") is object x ? (Convert.ToDouble(x, Inv) != 0 ? 1L : 0L) : null;

	public static object Num(object v, bool integer, string type = null)
	{
		if (N(v) is not string s) return N(v) is double x && integer ? (long)x : N(v);
		s = s.Trim();
		if (s == "" || s.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0L;
		if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1L;
		// In this stub tsql_int also turns the text 'true' and 'false' into 1 and 0, unlike SQL
		// Server, which accepts those strings only for bit and raises a conversion error for int.
		if (long.TryParse(s, NumberStyles.Integer, Inv, out var l)) return l;
		if (!integer && double.TryParse(s, NumberStyles.Float, Inv, out var y)) return y;
		throw new Exception($"Conversion failed when converting the nvarchar value '{s}' to data type {type ?? (integer ? "int" : "float")}.");
	}

	public static object Dt(object v)
	{
		v = N(v);
		if (v == null) return null;
		var d = Dates.From(v);
		if (d == null) throw new Exception("Conversion failed when converting date and/or time from character string.");
		return Dates.Canon(d.Value);
	}

	static object Str(object v) => N(v) switch
	{
		null => null,
		double x => x.ToString("R", Inv),
		byte[] b => Encoding.UTF8.GetString(b),
		object o => Convert.ToString(o, Inv)
	};

	static object Fmt(object v, object style)
	{
		v = N(v); if (v == null) return null;
		var d = v is string s && !Dates.CanonRx.IsMatch(s) && !Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d$") ? null : Dates.From(v);
		if (d == null) return Str(v);
		// In this stub every style except 111 gives yyyy-MM-dd HH:mm:ss, unlike SQL Server, which
		// formats each style differently; for example, style 23 gives the date alone.
		string f = Convert.ToInt32(N(style) ?? 0L) switch
		{
			111 => "yyyy/MM/dd", _ => "yyyy-MM-dd HH:mm:ss"
		};
		return d.Value.ToString(f, Inv);
	}

	public static void Register(SqliteConnection c)
	{
		c.CreateFunction<object, object>("tsql_bit", Bit, true);
		c.CreateFunction<object, object>("tsql_int", v => Num(v, true), true);
		c.CreateFunction<object, object>("tsql_num", v => Num(v, false), true);
		c.CreateFunction<object, object>("tsql_dt", Dt, true);
		c.CreateFunction<object, object>("tsql_str", Str, true);
		c.CreateFunction<object, object, object>("tsql_fmt", Fmt, true);
	}
}

// One client session: its SQLite connection and SET options.
sealed class Session : IDisposable
{
	public readonly SqliteConnection Conn; readonly sqlite3 db;
	public bool FmtOnly, Browse, NoCount;

	public Session(string path)
	{
		Conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
		Conn.Open(); Funcs.Register(Conn); db = Conn.Handle;
		raw.sqlite3_busy_timeout(db, 30000);
	}
	public void Dispose() => Conn.Dispose();

	public void Reset() => FmtOnly = Browse = NoCount = false;

	public static List<object[]> Query(sqlite3 db, string sql)
	{
		var res = new List<object[]>();
		if (raw.sqlite3_prepare_v2(db, sql, out var st) != 0) throw Err(db);
		using (st)
		{
			int n = raw.sqlite3_column_count(st), rc;
			while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW) res.Add(Row(st, n));
			if (rc != raw.SQLITE_DONE) throw Err(db);
		}
		return res;
	}
	public void Exec(string sql) => Query(db, sql);

	static object[] Row(sqlite3_stmt st, int n)
	{
		var r = new object[n];
		for (int i = 0; i < n; i++)
			r[i] = raw.sqlite3_column_type(st, i) switch
			{
				raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
				raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
				raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
				raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
				_ => null
			};
		return r;
	}

	/// <summary>
	/// Any UNIQUE failure is reported here as a PRIMARY KEY violation named PK_ plus the table
	/// name, unlike SQL Server, which reports the real constraint name and uses a unique-key
	/// message for unique constraints.
	/// </summary>
	static readonly (string Rx, int N, string F)[] Errs = {
		(@"no such table: (?:main\.)?(.+)", 208, "Invalid object name '{1}'."), (@"no such column: (.+)", 207, "Invalid column name '{1}'."),
		(@"UNIQUE constraint failed: (\w+)\.", 2627, "Violation of PRIMARY KEY constraint 'PK_{1}'. Cannot insert duplicate key in object 'dbo.{1}'."),
		(@"NOT NULL constraint failed: (\w+)\.(\w+)", 515, "Cannot insert the value NULL into column '{2}', table 'dbo.{1}'; column does not allow nulls."),
		("near \"(.*)\": syntax error", 102, "Incorrect syntax near '{1}'."), ("^incomplete input", 102, "Incorrect syntax near the end of the statement."),
		("^Conversion failed.*date", 241, null), ("^Conversion failed", 245, null) };

	static SqlErr Err(sqlite3 db)
	{
		var m = raw.sqlite3_errmsg(db).utf8_to_string() ?? "error";
		foreach (var (rx, n, f) in Errs)
			if (Regex.Match(m, rx) is { Success: true } x) return new SqlErr(n, f == null ? m : string.Format(f, x.Groups.Values.Select(g => (object)g.Value).ToArray()));
		return new SqlErr(50000, m);
	}

	// Runs a T-SQL batch and writes its result tokens to w.
	public SqlErr Run(string sql, Dictionary<string, Param> ps, TdsWriter w, bool rpc)
	{
		int tok = rpc ? 0xFF : 0xFD;
		try
		{
			var sts = TSql.Split(TSql.Lex(sql));
			for (int k = 0; k < sts.Count; k++) Stmt(sts[k], ps, w, tok, rpc || k < sts.Count - 1 ? 1 : 0);
			if (sts.Count == 0 && !rpc) w.Done(0xFD, 0, 0, 0);
			if (rpc) { w.B(0x79); w.U32(0); w.Done(0xFE, 0, 0, 0); }
			return null;
		}
		catch (Exception e)
		{
			var se = e as SqlErr ?? new SqlErr(50000, e.Message);
			w.Error(se.Number, se.Message);
			w.Done(rpc ? 0xFE : 0xFD, 2, 0, 0);
			return se;
		}
	}

	void Stmt(List<Tok> st, Dictionary<string, Param> ps, TdsWriter w, int tok, int more)
	{
		var f = st[0].K == TokKind.Id ? st[0].S.ToLowerInvariant() : "";
		string Name(int i) => i < st.Count ? st[i].S : "";
		switch (f)
		{
			case "set":
				bool on = st.Count > 2 && st[2].Is("on");
				// Only these three SET options are recorded here; any other SET statement succeeds
				// and has no effect.
				switch (Name(1).ToLowerInvariant()) { case "fmtonly": FmtOnly = on; break; case "no_browsetable": Browse = on; break; case "nocount": NoCount = on; break; }
				w.Done(tok, more, 0, 0); return;
			// In this stub USE does not switch databases and PRINT sends no message, unlike SQL
			// Server; both only return a done token.
			case "use": case "print": w.Done(tok, more, 0, 0); return;
			case "create" when st.Count > 1 && st[1].Is("table"):
				foreach (var s in CreateTable(st)) Exec(s);
				Catalog.Invalidate(); w.Done(tok, more, 0, 0); return;
			case "insert": if (!st[1].Is("into")) st.Insert(1, new Tok(TokKind.Id, "into")); break;
			case "delete": if (!st[1].Is("from")) st.Insert(1, new Tok(TokKind.Id, "from")); break;
			case "select": case "update": case "create": break;
			// Statements that begin with any other keyword, such as DECLARE, EXEC or IF, fail here
			// with error 156, while SQL Server runs them.
			default: throw new SqlErr(156, $"Incorrect syntax near '{st[0].S}'.");
		}
		var rw = new Rewriter(st, Catalog.Get(db), ps);
		var sql = rw.Run();
		bool dml = f is "insert" or "update" or "delete";
		int cmd = f switch { "select" => 0xC1, "insert" => 0xC3, "delete" => 0xC4, "update" => 0xC5, _ => 0 };
		if (raw.sqlite3_prepare_v2(db, sql, out var stmt) != 0) throw Err(db);
		using (stmt)
		{
			for (int i = 1; i <= raw.sqlite3_bind_parameter_count(stmt); i++)
			{
				var p = rw.Bind[raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string()];
				switch (p.V)
				{
					case null: raw.sqlite3_bind_null(stmt, i); break;
					case long l: raw.sqlite3_bind_int64(stmt, i, l); break;
					case double x: raw.sqlite3_bind_double(stmt, i, x); break;
					case byte[] b: raw.sqlite3_bind_blob(stmt, i, b); break;
					default: raw.sqlite3_bind_text(stmt, i, p.V.ToString()); break;
				}
			}
			int n = raw.sqlite3_column_count(stmt), rc;
			if (n == 0)
			{
				if (!(FmtOnly && dml))
				{
					if ((rc = raw.sqlite3_step(stmt)) != raw.SQLITE_DONE && rc != raw.SQLITE_ROW) throw Err(db);
					if (!dml) Catalog.Invalidate();
				}
				w.Done(tok, more | (dml && !NoCount && !FmtOnly ? 0x10 : 0), cmd, dml && !FmtOnly ? raw.sqlite3_changes(db) : 0);
				return;
			}
			var rows = new List<object[]>();
			if (!FmtOnly)
			{
				while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW) rows.Add(Row(stmt, n));
				if (rc != raw.SQLITE_DONE) throw Err(db);
			}
			Result(stmt, n, rows, rw, w);
			w.Done(tok, more | (NoCount ? 0 : 0x10), 0xC1, rows.Count);
		}
	}

	void Result(sqlite3_stmt stmt, int n, List<object[]> rows, Rewriter rw, TdsWriter w)
	{
		var items = rw.Items(); if (items != null && items.Count != n) items = null;
		var cat = Catalog.Get(db);
		var cols = new OutCol[n]; var tabs = new List<string>();
		for (int i = 0; i < n; i++)
		{
			string name = raw.sqlite3_column_name(stmt, i).utf8_to_string(), tb = raw.sqlite3_column_table_name(stmt, i).utf8_to_string(),
				org = raw.sqlite3_column_origin_name(stmt, i).utf8_to_string(), decl = raw.sqlite3_column_decltype(stmt, i).utf8_to_string();
			var def = tb != null ? cat.Find(tb, org) : null;
			if (items != null && items[i].Name == null && !items[i].IsCol) name = "";
			var c = cols[i] = OutCol.For(items?[i].Type ?? decl ?? def?.Type, rows, i);
			c.Name = name; c.Def = def;
			c.Flags = (def == null || !(def.NotNull || def.Pk) || rows.Exists(r => r[i] == null) ? 1 : 0) | (def?.Ident == true ? 0x10 : 0) | (def != null && !def.Ident ? 0x08 : 0);
			if (def != null && !tabs.Contains(def.Table)) tabs.Add(def.Table);
		}
		w.ColMeta(cols);
		if (Browse)
		{
			var x = new TdsWriter();
			foreach (var t in tabs) { x.B(1); x.U16(t.Length); x.Raw(Encoding.Unicode.GetBytes(t)); }
			w.B(0xA4); w.U16((int)x.M.Length); w.Raw(x.M.ToArray());
			x = new TdsWriter();
			for (int i = 0; i < n; i++)
			{
				var d = cols[i].Def; bool diff = d != null && d.Name != cols[i].Name;
				x.B(i + 1); x.B(d == null ? 0 : tabs.IndexOf(d.Table) + 1);
				x.B((d == null ? 0x04 : 0) | (d?.Pk == true ? 0x08 : 0) | (diff ? 0x20 : 0));
				if (diff) x.BStr(d.Name);
			}
			w.B(0xA5); w.U16((int)x.M.Length); w.Raw(x.M.ToArray());
		}
		foreach (var r in rows) { w.B(0xD1); for (int i = 0; i < n; i++) w.Val(cols[i], r[i]); }
	}

	// CREATE TABLE: T-SQL column types kept as declared types (lower case), identity -> INTEGER PRIMARY KEY AUTOINCREMENT,
	// text columns COLLATE NOCASE, and triggers that coerce bit/int/float/datetime values on write as SQL Server would.
	List<string> CreateTable(List<Tok> st)
	{
		int lp = st.FindIndex(x => x.K == TokKind.LP); if (lp < 0) throw new SqlErr(102, "Incorrect syntax near the table name.");
		string name = st[lp - 1].S, ident = null;
		var rw = new Rewriter(st, new Catalog(), new());
		int d = 0, s0 = lp + 1, rp = -1; var items = new List<(int, int)>();
		for (int i = lp; i < st.Count; i++)
		{
			if (st[i].K == TokKind.LP) { if (d++ == 0) continue; }
			else if (st[i].K == TokKind.RP) { if (--d == 0) { items.Add((s0, i)); rp = i; break; } }
			else if (d == 1 && st[i].K == TokKind.Comma) { items.Add((s0, i)); s0 = i + 1; }
		}
		var parts = new List<string>(); var norm = new List<string>();
		foreach (var (s, e) in items)
		{
			if (e <= s) continue;
			var f = st[s];
			if (f.Is("constraint") || f.Is("primary") || f.Is("unique") || f.Is("foreign") || f.Is("check") || f.Is("index"))
			{
				var pk = st.GetRange(s, e - s).SkipWhile(x => x.K != TokKind.LP).Where(x => x.IsName && !x.Is("asc") && !x.Is("desc")).ToList();
				if (ident != null && st.GetRange(s, e - s).Exists(x => x.Is("primary")) && pk.Count == 1 && pk[0].S.Equals(ident, StringComparison.OrdinalIgnoreCase)) continue;
				parts.Add(rw.Run(s, e)); continue;
			}
			string col = f.S; int j = s + 1; string type = j < e ? st[j++].S.ToLowerInvariant() : "nvarchar", args = null;
			if (j < e && st[j].K == TokKind.LP) { int m = j; while (st[m].K != TokKind.RP) m++; args = string.Concat(st.GetRange(j + 1, m - j - 1).Select(x => x.S)).ToLowerInvariant(); j = m + 1; }
			var rest = st.GetRange(j, e - j);
			// In this stub an identity column always becomes the primary key and counts from 1 in
			// steps of 1, ignoring any seed and increment, unlike SQL Server, where IDENTITY
			// honours both and does not make the column a key.
			if (rest.Exists(x => x.Is("identity"))) { ident = col; parts.Add(TSql.QI(col) + " INTEGER PRIMARY KEY AUTOINCREMENT"); continue; }
			var cls = TSql.TypeClass(type);
			if (cls == ValueKind.Text && (args == "max" || type is "text" or "ntext" or "xml")) type = "ntext";
			else if (args != null && args != "max") type += "(" + args + ")";
			var sb = new StringBuilder(TSql.QI(col) + " " + type);
			if (cls == ValueKind.Text) sb.Append(" COLLATE NOCASE");
			for (int k = j; k < e; k++)
			{
				if (st[k].Is("collate")) { k++; continue; }
				if (st[k].Is("rowguidcol") || st[k].Is("sparse")) continue;
				if (st[k].Is("default"))
				{
					int q = k + 1;
					while (q < e && !(st[q].Is("not") || st[q].Is("null") || st[q].Is("primary") || st[q].Is("unique") || st[q].Is("check") || st[q].Is("references") || st[q].Is("constraint") || st[q].Is("collate"))) q++;
					sb.Append(" DEFAULT (" + rw.Run(k + 1, q) + ")"); k = q - 1; continue;
				}
				int q2 = k + 1;
				while (q2 < e && !st[q2].Is("default") && !st[q2].Is("collate")) q2++;
				sb.Append(" " + rw.Run(k, q2)); k = q2 - 1;
			}
			parts.Add(sb.ToString());
			var fn = cls switch { ValueKind.Bit => "tsql_bit", ValueKind.Int => "tsql_int", ValueKind.Num => "tsql_num", ValueKind.Date => "tsql_dt", _ => null };
			if (fn != null) norm.Add($"{TSql.QI(col)}={fn}({TSql.QI(col)})");
		}
		var res = new List<string> { $"CREATE TABLE {TSql.QI(name)} ({string.Join(", ", parts)})" };
		if (norm.Count > 0)
			foreach (var ev in new[] { "INSERT", "UPDATE" })
				res.Add($"CREATE TRIGGER {TSql.QI("__norm_" + ev + "_" + name)} AFTER {ev} ON {TSql.QI(name)} BEGIN UPDATE {TSql.QI(name)} SET {string.Join(", ", norm)} WHERE rowid=NEW.rowid; END");
		return res;
	}
}

// A result column: the TDS type it is sent as, and where it comes from.
sealed class OutCol
{
	public byte T, Len, Prec, Scale; public bool Max; public string Name; public int Flags; public ColDef Def;

	// The fixed-length type SQL Server sends for a NOT NULL column of this type (0 if none).
	public int Fixed => (Flags & 1) != 0 ? 0 : T switch
	{
		0x26 => Len switch { 1 => 0x30, 2 => 0x34, 4 => 0x38, _ => 0x7F }, 0x68 => 0x32, 0x6D => Len == 4 ? 0x3B : 0x3E, 0x6E => 0x3C, 0x6F => 0x3D, _ => 0
	};

	public static OutCol For(string type, List<object[]> rows, int i)
	{
		var c = new OutCol();
		if (type != null)
		{
			var b = type.ToLowerInvariant(); var m = Regex.Match(b, @"\(\s*(\d+)\s*(?:,\s*(\d+))?\s*\)"); int p = b.IndexOf('(');
			if (p >= 0) b = b.Substring(0, p).Trim();
			switch (b)
			{
				case "int": case "integer": return Set(c, 0x26, 4);
				case "bigint": return Set(c, 0x26, 8);
				case "smallint": return Set(c, 0x26, 2);
				case "tinyint": return Set(c, 0x26, 1);
				case "bit": return Set(c, 0x68, 1);
				case "float": return Set(c, 0x6D, 8);
				case "real": return Set(c, 0x6D, 4);
				case "money": case "smallmoney": return Set(c, 0x6E, 8);
				case "datetime": case "smalldatetime": case "date": case "datetime2": return Set(c, 0x6F, 8);
				case "decimal": case "numeric":
					Set(c, 0x6A, 17); c.Prec = (byte)(m.Success ? int.Parse(m.Groups[1].Value) : 18); c.Scale = (byte)(m.Success && m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0);
					return c;
				case "binary": case "varbinary": case "image": case "blob": return Big(Set(c, 0xA5, 0), rows, i, b == "image" || type.Contains("max"));
			}
			if (TSql.TypeClass(b) == ValueKind.Text) return Big(Set(c, 0xE7, 0), rows, i, b is "ntext" or "text" or "xml" || type.Contains("max"));
		}
		bool s = false, dbl = false, lng = false, big = false, bin = false, date = true;
		foreach (var r in rows)
			switch (r[i])
			{
				case string x: s = true; date &= Dates.CanonRx.IsMatch(x); break;
				case double: dbl = true; break;
				case long l: lng = true; big |= l < int.MinValue || l > int.MaxValue; break;
				case byte[]: bin = true; break;
			}
		if (bin) return Big(Set(c, 0xA5, 0), rows, i, false);
		if (s) return date && !dbl && !lng ? Set(c, 0x6F, 8) : Big(Set(c, 0xE7, 0), rows, i, false);
		if (dbl) return Set(c, 0x6D, 8);
		if (lng) return Set(c, 0x26, (byte)(big ? 8 : 4));
		return Big(Set(c, 0xE7, 0), rows, i, false);
	}

	static OutCol Set(OutCol c, byte t, byte len) { c.T = t; c.Len = len; return c; }
	static OutCol Big(OutCol c, List<object[]> rows, int i, bool max)
	{
		c.Max = max || rows.Exists(r => (r[i] is string s && s.Length > 4000) || (r[i] is byte[] b && b.Length > 8000));
		return c;
	}
}
