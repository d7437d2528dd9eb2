// Part of the stand-in for SQL Server (see Program.cs): T-SQL -> SQLite rewriting, a tokenizer,
// a statement splitter and a token-level rewriter.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

enum TokKind { Id, QId, Str, Num, Par, Op, LP, RP, Comma, Semi, Dot }

// Column/value classes used for context decisions.
enum ValueKind { None, Text, Int, Num, Bit, Date, Other, Expr }

sealed class Tok
{
	public TokKind K; public string S;
	public Tok(TokKind k, string s) { K = k; S = s; }
	public bool Is(string w) => K == TokKind.Id && string.Equals(S, w, StringComparison.OrdinalIgnoreCase);
	public bool IsOp(string o) => K == TokKind.Op && S == o;
	public bool IsName => K == TokKind.QId || (K == TokKind.Id && !TSql.Keywords.Contains(S));
}

sealed class SqlErr : Exception
{
	public int Number;
	public SqlErr(int n, string m) : base(m) { Number = n; }
}

static class TSql
{
	public static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase) {
		"select","from","where","and","or","not","in","is","null","like","between","as","on","join","left","right","inner",
		"outer","cross","full","group","order","by","having","union","all","distinct","top","set","values","into","insert",
		"update","delete","case","when","then","else","end","exists","with","asc","desc","create","table","drop","default",
		"primary","key","identity","constraint","unique","check","foreign","references","index","except","intersect","escape","collate" };

	public static List<Tok> Lex(string s)
	{
		var r = new List<Tok>(); int i = 0, n = s.Length;
		while (i < n)
		{
			char c = s[i];
			if (char.IsWhiteSpace(c)) { i++; continue; }
			if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
			if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
			if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
			if (c == '\'' || c == '[' || c == '"')
			{
				char q = c == '[' ? ']' : c; var sb = new StringBuilder(); i++;
				while (i < n)
				{
					if (s[i] == q) { if (i + 1 < n && s[i + 1] == q) { sb.Append(q); i += 2; continue; } i++; break; }
					sb.Append(s[i++]);
				}
				r.Add(new Tok(c == '\'' ? TokKind.Str : TokKind.QId, sb.ToString())); continue;
			}
			if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
			{
				int st = i;
				// A 0x literal becomes a Num token and is written out unchanged, so SQLite reads
				// it as a hexadecimal integer, whereas SQL Server reads it as a binary value.
				if (c == '0' && i + 1 < n && (s[i + 1] | 32) == 'x') { i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++; }
				else
				{
					while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
					if (i + 1 < n && (s[i] | 32) == 'e' && (char.IsDigit(s[i + 1]) || (i + 2 < n && "+-".IndexOf(s[i + 1]) >= 0 && char.IsDigit(s[i + 2]))))
					{ i += 2; while (i < n && char.IsDigit(s[i])) i++; }
				}
				r.Add(new Tok(TokKind.Num, s.Substring(st, i - st))); continue;
			}
			if (c == '@' || c == '#' || c == '_' || char.IsLetter(c))
			{
				int st = i++;
				while (i < n && (char.IsLetterOrDigit(s[i]) || "_@#$".IndexOf(s[i]) >= 0)) i++;
				r.Add(new Tok(c == '@' ? TokKind.Par : TokKind.Id, s.Substring(st, i - st))); continue;
			}
			string two = i + 1 < n ? s.Substring(i, 2) : "";
			if (two is "<>" or "!=" or "<=" or ">=" or "!<" or "!>" or "||") { r.Add(new Tok(TokKind.Op, two == "!<" ? ">=" : two == "!>" ? "<=" : two)); i += 2; continue; }
			r.Add(c switch { '(' => new Tok(TokKind.LP, "("), ')' => new Tok(TokKind.RP, ")"), ',' => new Tok(TokKind.Comma, ","), ';' => new Tok(TokKind.Semi, ";"), '.' => new Tok(TokKind.Dot, "."), _ => new Tok(TokKind.Op, c.ToString()) });
			i++;
		}
		return r;
	}

	static readonly HashSet<string> Starters = new(StringComparer.OrdinalIgnoreCase) {
		"select","insert","update","delete","create","set","print","use" };

	// Splits a batch into statements: at ';' and before a keyword that starts a new statement.
	public static List<List<Tok>> Split(List<Tok> t)
	{
		var res = new List<List<Tok>>(); var cur = new List<Tok>(); int depth = 0;
		foreach (var k in t)
		{
			if (k.K == TokKind.LP) depth++; else if (k.K == TokKind.RP) depth--;
			if (depth == 0 && k.K == TokKind.Semi) { if (cur.Count > 0) res.Add(cur); cur = new List<Tok>(); continue; }
			if (depth == 0 && cur.Count > 0 && k.K == TokKind.Id && Starters.Contains(k.S) && !Continues(cur, k)) { res.Add(cur); cur = new List<Tok>(); }
			cur.Add(k);
		}
		if (cur.Count > 0) res.Add(cur);
		return res;
	}

	static bool Continues(List<Tok> cur, Tok k)
	{
		var prev = cur[^1]; var first = cur[0];
		if (prev.Is("union") || prev.Is("all") || prev.Is("except") || prev.Is("intersect") || prev.Is("on") || prev.K == TokKind.LP) return true;
		if (k.Is("select") && first.Is("insert") && !cur.Exists(x => x.Is("values"))) return true;
		if (k.Is("select") && first.Is("create")) return true;
		return k.Is("set") && first.Is("update");
	}

	public static string Q(string s) => "'" + s.Replace("'", "''") + "'";
	public static string QI(string s) => "\"" + s.Replace("\"", "\"\"") + "\"";

	public static ValueKind TypeClass(string type)
	{
		if (type == null) return ValueKind.None;
		var b = type.ToLowerInvariant(); int p = b.IndexOf('('); if (p >= 0) b = b.Substring(0, p); b = b.Trim();
		return b switch
		{
			"int" or "integer" or "bigint" or "smallint" or "tinyint" => ValueKind.Int,
			"bit" => ValueKind.Bit,
			"float" or "real" or "money" or "smallmoney" or "decimal" or "numeric" => ValueKind.Num,
			"datetime" or "smalldatetime" or "date" or "datetime2" or "datetimeoffset" => ValueKind.Date,
			"char" or "varchar" or "nchar" or "nvarchar" or "text" or "ntext" or "uniqueidentifier" or "xml" or "sysname" => ValueKind.Text,
			_ => ValueKind.Other
		};
	}

	public static bool IsNumeric(string s) => Regex.IsMatch(s, @"^-?(0|[1-9]\d*)(\.\d+)?$");
}

// One statement's rewrite. Holds the catalog, the parameters and the table aliases it mentions.
sealed class Rewriter
{
	readonly List<Tok> t; readonly Catalog cat; readonly Dictionary<string, Param> ps;
	readonly Dictionary<string, string> alias = new(StringComparer.OrdinalIgnoreCase);
	readonly List<string> tables = new();
	public readonly Dictionary<string, Param> Bind = new();

	public Rewriter(List<Tok> toks, Catalog c, Dictionary<string, Param> pars)
	{
		t = toks; cat = c; ps = pars;
		for (int i = 0; i < t.Count; i++)
		{
			if (!(t[i].K is TokKind.Id or TokKind.QId) || (i + 1 < t.Count && t[i + 1].K == TokKind.Dot) || !cat.Tables.ContainsKey(t[i].S)) continue;
			tables.Add(t[i].S);
			int j = i + 1; if (j < t.Count && t[j].K == TokKind.LP) continue; if (j < t.Count && t[j].Is("as")) j++;
			if (j < t.Count && t[j].IsName && !cat.Tables.ContainsKey(t[j].S)) alias[t[j].S] = t[i].S;
		}
	}

	public string Run(int a = 0, int b = -1) => Rw(a, b < 0 ? t.Count : b, ValueKind.None).Trim();

	int Match(int lp)
	{
		int d = 0;
		for (int i = lp; i < t.Count; i++) { if (t[i].K == TokKind.LP) d++; else if (t[i].K == TokKind.RP && --d == 0) return i; }
		throw new SqlErr(102, "Incorrect syntax near '('.");
	}

	List<(int, int)> Args(int lp, int rp)
	{
		var r = new List<(int, int)>(); int d = 0, st = lp + 1;
		for (int i = lp + 1; i < rp; i++)
		{
			if (t[i].K == TokKind.LP) d++; else if (t[i].K == TokKind.RP) d--;
			else if (d == 0 && t[i].K == TokKind.Comma) { r.Add((st, i)); st = i + 1; }
		}
		if (rp > lp + 1) r.Add((st, rp));
		return r;
	}

	public ColDef Col(string qual, string name)
	{
		if (qual != null) return cat.Find(alias.TryGetValue(qual, out var tb) ? tb : qual, name);
		foreach (var tb in tables) { var d = cat.Find(tb, name); if (d != null) return d; }
		return cat.FindAny(name);
	}

	// Class of the column reference ending (or starting) at j, Expr for another operand, None for none.
	ValueKind ColAt(int j, bool ending)
	{
		if (j < 0 || j >= t.Count) return ValueKind.None;
		var k = t[j];
		if (!k.IsName || (!ending && j + 1 < t.Count && t[j + 1].K == TokKind.LP)) return k.K is TokKind.RP or TokKind.LP or TokKind.Num or TokKind.Str or TokKind.Par or TokKind.Id ? ValueKind.Expr : ValueKind.None;
		var d = ending ? Col(j >= 2 && t[j - 1].K == TokKind.Dot ? t[j - 2].S : null, k.S)
			: j + 2 < t.Count && t[j + 1].K == TokKind.Dot ? Col(k.S, t[j + 2].S) : Col(null, k.S);
		return d == null ? ValueKind.Other : TSql.TypeClass(d.Type);
	}

	static bool Cmp(Tok k) => k.K == TokKind.Op && k.S is "=" or "<>" or "!=" or "<" or ">" or "<=" or ">=";

	// The class of the thing a literal/parameter at i is compared with, assigned to or tested against.
	ValueKind Context(int i, int a, int b)
	{
		if (i - 1 >= a && Cmp(t[i - 1])) return ColAt(i - 2, true);
		if (i + 1 < b && Cmp(t[i + 1])) return ColAt(i + 2, false);
		if (i - 1 >= a && t[i - 1].Is("between")) return ColAt(i - 2 >= 0 && t[i - 2].Is("not") ? i - 3 : i - 2, true);
		if (i - 3 >= a && t[i - 1].Is("and") && t[i - 3].Is("between")) return ColAt(i - 4 >= 0 && t[i - 4].Is("not") ? i - 5 : i - 4, true);
		return ValueKind.None;
	}

	string Lit(string v, ValueKind c)
	{
		string lv = v.Trim().ToLowerInvariant(), q = TSql.Q(v);
		if (c == ValueKind.Bit) return lv == "true" ? "1" : lv == "false" ? "0" : TSql.IsNumeric(lv) ? lv : "tsql_bit(" + q + ")";
		if (c == ValueKind.Date) return Dates.TryParse(v, out var dt) ? TSql.Q(Dates.Canon(dt)) : "tsql_dt(" + q + ")";
		return c is ValueKind.Int or ValueKind.Num or ValueKind.Expr && TSql.IsNumeric(lv) ? lv : q;
	}

	string Par(Tok k, ValueKind c)
	{
		// @@identity becomes SQLite's last_insert_rowid(), the rowid of the latest insert on this
		// connection into any table, whereas SQL Server gives NULL after inserts into tables with
		// no identity column.
		if (k.S.Equals("@@identity", StringComparison.OrdinalIgnoreCase)) return "last_insert_rowid()";
		if (!ps.TryGetValue(k.S, out var p)) throw new SqlErr(137, $"Must declare the scalar variable \"{k.S}\".");
		var bn = "@P" + p.Index; Bind[bn] = p;
		if (p.C != ValueKind.Text) return bn;
		return c switch { ValueKind.Bit => "tsql_bit(" + bn + ")", ValueKind.Date => "tsql_dt(" + bn + ")", ValueKind.Expr => "tsql_num(" + bn + ")", _ => bn };
	}

	ValueKind Simple(ValueKind c) => c is ValueKind.Int or ValueKind.Num or ValueKind.Bit ? ValueKind.Num : c;

	// Whether the operand of '+' ending (left) or starting at j is text or a number.
	ValueKind Operand(int j, bool left)
	{
		if (j >= t.Count) return ValueKind.None;
		var k = t[j];
		if (k.K == TokKind.Str) return ValueKind.Text;
		if (k.K == TokKind.Num || k.IsOp("-")) return ValueKind.Num;
		if (k.K == TokKind.Par) return ps.TryGetValue(k.S, out var p) ? Simple(p.C) : ValueKind.Num;
		if (!left && k.K == TokKind.Id && j + 1 < t.Count && t[j + 1].K == TokKind.LP) return Simple(FuncClass(k.S, j + 1));
		if (k.IsName) return Simple(ColAt(j, left));
		if (left && k.K == TokKind.RP)
		{
			int d = 0, m = j;
			for (; m >= 0; m--) { if (t[m].K == TokKind.RP) d++; else if (t[m].K == TokKind.LP && --d == 0) break; }
			if (m > 0 && t[m - 1].K == TokKind.Id) return Simple(FuncClass(t[m - 1].S, m));
		}
		return ValueKind.None;
	}

	ValueKind FuncClass(string f, int lp) => TSql.TypeClass(FuncType(f.ToLowerInvariant(), lp, Match(lp)));

	// The SQL Server type a function call yields, when it is known from the call alone.
	public string FuncType(string f, int lp, int rp)
	{
		var a = Args(lp, rp);
		switch (f)
		{
			case "count": return "int";
			case "getdate": return "datetime";
			case "ltrim": case "rtrim": case "upper": case "lower": case "substring": case "replace": return "nvarchar";
			case "convert": return a.Count > 0 ? Text(a[0].Item1, a[0].Item2) : null;
			case "cast":
				for (int i = rp - 1; i > lp; i--) if (t[i].Is("as")) return Text(i + 1, rp);
				return null;
			case "max": case "min": case "sum": case "avg": case "coalesce":
				if (a.Count == 0) return null;
				var (s, e) = a[0];
				if (e - s == 1 && t[s].IsName) return Col(null, t[s].S)?.Type;
				if (e - s == 3 && t[s + 1].K == TokKind.Dot && t[s + 2].IsName) return Col(t[s].S, t[s + 2].S)?.Type;
				if (t[s].K == TokKind.Id && s + 1 < e && t[s + 1].K == TokKind.LP && Match(s + 1) == e - 1) return FuncType(t[s].S.ToLowerInvariant(), s + 1, e - 1);
				return null;
		}
		return null;
	}

	string Text(int a, int b) => string.Concat(t.GetRange(a, b - a).Select(x => x.S));

	public string Rw(int a, int b, ValueKind ctx)
	{
		var sb = new StringBuilder(); string limit = null;
		void Add(string s) { if (sb.Length > 0 && sb[^1] != '.' && s != ".") sb.Append(' '); sb.Append(s); }
		for (int i = a; i < b; i++)
		{
			var k = t[i];
			switch (k.K)
			{
				case TokKind.Id:
					var lw = k.S.ToLowerInvariant();
					if (lw == "dbo" && i + 1 < b && t[i + 1].K == TokKind.Dot) { i++; continue; }
					if (lw == "select")
					{
						Add("select"); int j = i + 1;
						if (j < b && (t[j].Is("distinct") || t[j].Is("all"))) Add(t[j++].S);
						if (j < b && t[j].Is("top"))
						{
							j++;
							if (j < b && t[j].K == TokKind.LP) { int e = Match(j); limit = Rw(j + 1, e, ValueKind.None); j = e + 1; }
							else if (j < b) { limit = t[j].K == TokKind.Par ? Par(t[j], ValueKind.None) : t[j].S; j++; }
							// PERCENT is skipped, so TOP (10) PERCENT returns at most 10 rows
							// here, unlike SQL Server, which returns that share of the rows.
							if (j < b && t[j].Is("percent")) j++;
						}
						i = j - 1; continue;
					}
					// CLUSTERED and NONCLUSTERED are dropped and have no effect, whereas SQL
					// Server uses them to decide which index fixes the table's row order.
					if (lw is "clustered" or "nonclustered") continue;
					if (lw == "current_timestamp") { Add("datetime('now','localtime')"); continue; }
					if (i + 1 < b && t[i + 1].K == TokKind.LP)
					{
						int e = Match(i + 1); var f = Func(lw, i + 1, e);
						if (f != null) { Add(f); i = e; continue; }
					}
					Add(k.S); continue;
				case TokKind.QId: Add(TSql.QI(k.S)); continue;
				case TokKind.Str: { var c = Context(i, a, b); Add(Lit(k.S, c == ValueKind.None ? ctx : c)); continue; }
				case TokKind.Par: { var c = Context(i, a, b); Add(Par(k, c == ValueKind.None ? ctx : c)); continue; }
				case TokKind.LP:
					{
						int e = Match(i); ValueKind c = ValueKind.None;
						if (i - 1 >= a && t[i - 1].Is("in")) c = ColAt(i - 2 >= 0 && t[i - 2].Is("not") ? i - 3 : i - 2, true);
						if (c is ValueKind.Other or ValueKind.Expr or ValueKind.Text || (i + 1 < e && t[i + 1].Is("select"))) c = ValueKind.None;
						Add("(" + Rw(i + 1, e, c).Trim() + ")"); i = e; continue;
					}
				case TokKind.Op:
					if (k.S == "+" && i > a && (t[i - 1].K is TokKind.Str or TokKind.Num or TokKind.Par or TokKind.QId or TokKind.RP || t[i - 1].IsName))
					{
						ValueKind l = Operand(i - 1, true), r = Operand(i + 1, false);
						// If either side is known to be a number, + stays arithmetic, so SQLite
						// reads text such as 'a' + 1 as 0 + 1 = 1, where SQL Server fails to
						// convert 'a' to int.
						bool txt = (l == ValueKind.Text || r == ValueKind.Text) && l != ValueKind.Num && r != ValueKind.Num;
						Add(txt ? "||" : "+"); continue;
					}
					Add(k.S); continue;
				default: Add(k.S); continue;
			}
		}
		if (limit != null) Add("limit " + limit);
		return sb.ToString();
	}

	string Func(string f, int lp, int rp)
	{
		var a = Args(lp, rp);
		string A(int n) => n < a.Count ? Rw(a[n].Item1, a[n].Item2, ValueKind.None) : "NULL";
		switch (f)
		{
			case "getdate": return "datetime('now','localtime')";
			case "substring": return $"substr({A(0)}, {A(1)}, {A(2)})";
			case "convert":
				if (a.Count < 2) return null;
				return Conv(Text(a[0].Item1, a[0].Item2), A(1), a.Count > 2 ? A(2) : null);
			case "cast":
				for (int i = rp - 1; i > lp; i--) if (t[i].Is("as")) return Conv(Text(i + 1, rp), Rw(lp + 1, i, ValueKind.None), null);
				return null;
		}
		return null;
	}

	static string Conv(string type, string x, string style)
	{
		var m = Regex.Match(type, @"\(\s*(\d+)\s*\)");
		switch (TSql.TypeClass(type))
		{
			case ValueKind.Text:
				var s = style != null ? $"tsql_fmt({x}, {style})" : $"tsql_str({x})";
				return m.Success ? $"substr({s}, 1, {m.Groups[1].Value})" : s;
			case ValueKind.Int: return $"cast(tsql_num({x}) as integer)";
			case ValueKind.Num: return $"cast(tsql_num({x}) as real)";
			case ValueKind.Bit: return $"tsql_bit({x})";
			case ValueKind.Date: return $"tsql_dt({x})";
			default: return x;
		}
	}

	// Select-list analysis of the outermost SELECT: for each item its alias (null if none),
	// whether it is a plain column reference, and the type it is known to yield. Null when it has '*'.
	public List<(string Name, bool IsCol, string Type)> Items()
	{
		int s = t.FindIndex(x => x.Is("select")); if (s < 0) return null;
		int i = s + 1, d = 0;
		if (i < t.Count && (t[i].Is("distinct") || t[i].Is("all"))) i++;
		if (i < t.Count && t[i].Is("top")) { i++; if (i < t.Count && t[i].K == TokKind.LP) i = Match(i) + 1; else i++; if (i < t.Count && t[i].Is("percent")) i++; }
		var res = new List<(string, bool, string)>(); int st = i;
		for (; ; i++)
		{
			bool end = i >= t.Count || (d == 0 && (t[i].K == TokKind.Comma || t[i].Is("from") || t[i].Is("into") || t[i].Is("where") || t[i].Is("group")
				|| t[i].Is("order") || t[i].Is("union") || t[i].Is("having") || t[i].Is("except") || t[i].Is("intersect")));
			if (end)
			{
				int q = i; string name = null;
				if (q - st >= 2 && t[q - 2].Is("as")) { name = t[q - 1].S; q -= 2; }
				else if (q - st >= 2 && (t[q - 1].IsName || t[q - 1].K == TokKind.Str) && t[q - 2].K != TokKind.Dot && (t[q - 2].IsName || t[q - 2].K is TokKind.RP or TokKind.Str or TokKind.Num or TokKind.Par)) { name = t[q - 1].S; q -= 1; }
				if (q <= st) return null;
				if (t[q - 1].IsOp("*")) return null;
				bool isCol = (q - st == 1 && t[st].IsName) || (q - st == 3 && t[st + 1].K == TokKind.Dot && t[st + 2].IsName);
				string type = null;
				if (t[st].K == TokKind.Id && st + 1 < q && t[st + 1].K == TokKind.LP && Match(st + 1) == q - 1) type = FuncType(t[st].S.ToLowerInvariant(), st + 1, q - 1);
				else if (q - st == 1 && t[st].K == TokKind.Par && t[st].S.Equals("@@identity", StringComparison.OrdinalIgnoreCase)) type = "decimal(38,0)";
				else if (q - st == 1 && t[st].K == TokKind.Num) type = t[st].S.Contains('.') ? "decimal(18,2)" : "int";
				res.Add((name, isCol, type));
				if (i >= t.Count || t[i].K != TokKind.Comma) break;
				st = i + 1; continue;
			}
			if (t[i].K == TokKind.LP) d++; else if (t[i].K == TokKind.RP) d--;
		}
		return res;
	}
}
