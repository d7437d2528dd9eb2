// Part of the stand-in for SQL Server (see Program.cs): TDS 7.4, server side, as much as System.Data.SqlClient
// (Mono 6.8 / corefx, managed SNI, no encryption) uses: PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql, attention.
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

// Token stream writer (little-endian).
sealed class TdsWriter
{
	public readonly MemoryStream M = new();
	public static readonly byte[] Coll = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
	public void B(int b) => M.WriteByte((byte)b);
	public void U16(int v) { B(v); B(v >> 8); }
	public void U32(long v) { U16((int)(v & 0xFFFF)); U16((int)((v >> 16) & 0xFFFF)); }
	public void U64(ulong v) { U32((long)(v & 0xFFFFFFFF)); U32((long)(v >> 32)); }
	public void Raw(byte[] b) => M.Write(b, 0, b.Length);
	public void BStr(string s) { if (s.Length > 255) s = s[..255]; B(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
	public void Done(int tok, int status, int cmd, long rows) { B(tok); U16(status); U16(cmd); U64((ulong)rows); }

	public void Error(int num, string msg)
	{
		var x = new TdsWriter(); if (msg.Length > 4000) msg = msg[..4000];
		x.U32(num); x.B(1); x.B(16); x.U16(msg.Length); x.Raw(Encoding.Unicode.GetBytes(msg)); x.BStr("SQLSTANDIN"); x.BStr(""); x.U32(1);
		B(0xAA); U16((int)x.M.Length); Raw(x.M.ToArray());
	}

	public void Env(int type, string nv, string ov) { var x = new TdsWriter(); x.B(type); x.BStr(nv); x.BStr(ov); B(0xE3); U16((int)x.M.Length); Raw(x.M.ToArray()); }
	public void EnvBin(int type, byte[] nv, byte[] ov) { var x = new TdsWriter(); x.B(type); x.B(nv.Length); x.Raw(nv); x.B(ov.Length); x.Raw(ov); B(0xE3); U16((int)x.M.Length); Raw(x.M.ToArray()); }

	public void ColMeta(OutCol[] cols)
	{
		B(0x81); U16(cols.Length);
		foreach (var c in cols)
		{
			U32(0); U16(c.Flags);
			if (c.Fixed != 0) { B(c.Fixed); BStr(c.Name ?? ""); continue; }
			B(c.T);
			switch (c.T)
			{
				case 0x6A: B(17); B(c.Prec); B(c.Scale); break;
				case 0xE7: U16(c.Max ? 0xFFFF : 8000); Raw(Coll); break;
				case 0xA5: U16(c.Max ? 0xFFFF : 8000); break;
				default: B(c.Len); break;
			}
			BStr(c.Name ?? "");
		}
	}

	static long ToLong(object v)
	{
		try { return v is long l ? l : v is double d ? (long)d : Convert.ToInt64(Funcs.Num(v, false), CultureInfo.InvariantCulture); } catch { return 0; }
	}
	static decimal ToDec(object v)
	{
		try { return v is string s ? decimal.Parse(s.Trim() == "" ? "0" : s, NumberStyles.Float, CultureInfo.InvariantCulture) : Convert.ToDecimal(v, CultureInfo.InvariantCulture); } catch { return 0; }
	}
	static string ToStr(object v) => v switch { string s => s, double d => d.ToString("R", CultureInfo.InvariantCulture), byte[] b => Convert.ToHexString(b), _ => Convert.ToString(v, CultureInfo.InvariantCulture) };

	public void Val(OutCol c, object v)
	{
		if (c.T == 0x6F && v != null) v = Dates.From(v);
		if (v == null && c.Fixed != 0) { for (int k = 0; k < c.Len; k++) B(0); return; }
		if (v == null)
		{
			if (c.T is 0xE7 or 0xA5) { if (c.Max) U64(ulong.MaxValue); else U16(0xFFFF); }
			else B(0);
			return;
		}
		bool fx = c.Fixed != 0;
		void L(int n) { if (!fx) B(n); }
		switch (c.T)
		{
			case 0x26: { long x = ToLong(v); L(c.Len); for (int k = 0; k < c.Len; k++) B((int)(x >> (8 * k))); return; }
			case 0x68: L(1); B(ToLong(v is string s ? Funcs.Bit(s) : v) != 0 ? 1 : 0); return;
			case 0x6D:
				double dv = v is double dd ? dd : (double)ToDec(v);
				if (c.Len == 8) { L(8); Raw(BitConverter.GetBytes(dv)); } else { L(4); Raw(BitConverter.GetBytes((float)dv)); }
				return;
			case 0x6E: { long m = (long)Math.Round(ToDec(v) * 10000m); L(8); U32((m >> 32) & 0xFFFFFFFF); U32(m & 0xFFFFFFFF); return; }
			case 0x6A:
				{
					decimal d = Math.Round(ToDec(v), Math.Min((int)c.Scale, 28)); var bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * (decimal)Math.Pow(10, c.Scale)));
					B(17); B(d >= 0 ? 1 : 0); U32((uint)bits[0]); U32((uint)bits[1]); U32((uint)bits[2]); U32(0); return;
				}
			case 0x6F:
				{
					var dt = (DateTime)v; int days = (dt.Date - Dates.Base).Days; long t = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
					if (t >= 25920000) { days++; t = 0; }
					L(8); U32((uint)days); U32(t); return;
				}
			default:
				var b = c.T == 0xA5 && v is byte[] bb ? bb : c.T == 0xA5 ? Encoding.UTF8.GetBytes(ToStr(v)) : Encoding.Unicode.GetBytes(ToStr(v));
				if (!c.Max) { U16(b.Length); Raw(b); return; }
				U64((ulong)b.Length); if (b.Length > 0) { U32(b.Length); Raw(b); }
				U32(0); return;
		}
	}
}

sealed class TdsReader
{
	public readonly byte[] D; public int P;
	public TdsReader(byte[] d, int p) { D = d; P = p; }
	public bool End => P >= D.Length;
	public int U8() => D[P++];
	public int U16() { int v = D[P] | D[P + 1] << 8; P += 2; return v; }
	public uint U32() { uint v = BitConverter.ToUInt32(D, P); P += 4; return v; }
	public ulong U64() { ulong v = BitConverter.ToUInt64(D, P); P += 8; return v; }
	public byte[] Bytes(int n) { var b = D[P..(P + n)]; P += n; return b; }
	public string UStr(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
	public ulong Le(int n) { ulong v = 0; for (int i = 0; i < n; i++) v |= (ulong)D[P + i] << (8 * i); P += n; return v; }
}

sealed class TdsConn
{
	readonly TcpClient client; readonly NetworkStream s; readonly string path;
	Session sess; int pkt = 4096, nextPkt;

	public TdsConn(TcpClient c, string dbPath) { client = c; s = c.GetStream(); path = dbPath; }

	public void Run()
	{
		try
		{
			while (true)
			{
				var (type, status, data) = Read();
				if (data == null) break;
				var w = new TdsWriter();
				try { Handle(type, status, data, w); }
				catch (Exception e) when (e is not IOException)
				{
					w = new TdsWriter(); w.Error(e is SqlErr se ? se.Number : 50000, e.Message); w.Done(0xFD, 2, 0, 0);
				}
				Send(w);
				if (nextPkt > 0) { pkt = nextPkt; nextPkt = 0; }
			}
		}
		catch (IOException) { }
		catch (Exception e) { Console.Error.WriteLine(e); }
		finally { sess?.Dispose(); client.Dispose(); }
	}

	(int, int, byte[]) Read()
	{
		var ms = new MemoryStream(); int type = 0, first = -1; var h = new byte[8];
		while (true)
		{
			if (!Fill(h)) return (0, 0, null);
			var body = new byte[(h[2] << 8 | h[3]) - 8];
			if (!Fill(body)) return (0, 0, null);
			if (first < 0) { first = h[1]; type = h[0]; }
			ms.Write(body);
			if ((h[1] & 1) != 0) return (type, first, ms.ToArray());
		}
	}

	bool Fill(byte[] b)
	{
		for (int o = 0; o < b.Length;) { int r = s.Read(b, o, b.Length - o); if (r <= 0) return false; o += r; }
		return true;
	}

	void Send(TdsWriter w)
	{
		var d = w.M.ToArray(); int o = 0, id = 1;
		do
		{
			int n = Math.Min(pkt - 8, d.Length - o); var p = new byte[n + 8];
			p[0] = 4; p[1] = (byte)(o + n >= d.Length ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[5] = 51; p[6] = (byte)id++;
			Buffer.BlockCopy(d, o, p, 8, n); s.Write(p); o += n;
		} while (o < d.Length);
	}

	void Handle(int type, int status, byte[] data, TdsWriter w)
	{
		switch (type)
		{
			case 18: // PRELOGIN: VERSION, ENCRYPTION = NOT_SUP, INSTOPT, MARS off
				var opts = new (int, byte[])[] { (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new byte[] { 0 }) };
				int off = opts.Length * 5 + 1;
				foreach (var (t, v) in opts) { w.B(t); w.B(off >> 8); w.B(off); w.B(0); w.B(v.Length); off += v.Length; }
				w.B(0xFF); foreach (var (_, v) in opts) w.Raw(v);
				return;
			case 16: Login(data, w); return;
			case 6: w.Done(0xFD, 0x20, 0, 0); return;
			case 1: case 3:
				if (sess == null) throw new SqlErr(18456, "Login failed: no LOGIN7 received.");
				if ((status & 0x18) != 0) sess.Reset();
				int hl = (int)BitConverter.ToUInt32(data, 0);
				if (hl < 4 || hl > data.Length) hl = 0;
				if (type == 1) sess.Run(Encoding.Unicode.GetString(data, hl, data.Length - hl), new(), w, false);
				else Rpc(new TdsReader(data, hl), w);
				return;
			// Other packet types, such as bulk load (7) or transaction manager requests (14), are
			// refused with error 50000 in this stub, where SQL Server handles them.
			default: throw new SqlErr(50000, "The SQL Server stand-in does not support TDS packet type " + type + ".");
		}
	}

	/// <summary>
	/// Any LOGIN7 is accepted without reading the user name or password, unlike SQL Server, which
	/// checks the credentials and answers a failed login with error 18456.
	/// </summary>
	void Login(byte[] d, TdsWriter w)
	{
		string Str(int at) => Encoding.Unicode.GetString(d, d[at] | d[at + 1] << 8, (d[at + 2] | d[at + 3] << 8) * 2);
		int size = BitConverter.ToInt32(d, 8); size = size <= 0 ? 4096 : Math.Clamp(size, 512, 32767);
		var db = Str(68); if (db == "") db = "master";
		// The requested database name is only echoed in the ENVCHANGE token and is not passed to
		// the session, while SQL Server switches to that database and fails the login if it does
		// not exist.
		sess = new Session(path);
		w.Env(1, db, "master"); w.EnvBin(7, TdsWriter.Coll, Array.Empty<byte>()); w.Env(2, "us_english", "");
		var x = new TdsWriter(); x.B(1); x.Raw(new byte[] { 0x74, 0, 0, 4 }); x.BStr("Microsoft SQL Server"); x.Raw(new byte[] { 15, 0, 0x07, 0xD0 });
		w.B(0xAD); w.U16((int)x.M.Length); w.Raw(x.M.ToArray());
		w.Env(4, size.ToString(), "4096");
		w.Done(0xFD, 0, 0, 0);
		nextPkt = size;
	}

	void Rpc(TdsReader r, TdsWriter w)
	{
		while (!r.End)
		{
			int nl = r.U16(), id = 0; string proc = null;
			if (nl == 0xFFFF) id = r.U16(); else proc = r.UStr(nl);
			r.U16();
			var pars = new List<Param>();
			while (!r.End && r.D[r.P] is not (0x80 or 0xFF or 0xFE))
			{
				var p = new Param { Name = r.UStr(r.U8()), Index = pars.Count }; r.U8();
				(p.V, p.C) = Value(r); pars.Add(p);
			}
			// Only sp_executesql, called by name or by procedure id 10, is run; any other
			// procedure gets error 2812 here, while SQL Server runs every procedure that exists.
			if (id == 10 || "sp_executesql".Equals(proc, StringComparison.OrdinalIgnoreCase))
			{
				var ps = new Dictionary<string, Param>(StringComparer.OrdinalIgnoreCase);
				// The parameter declaration list (the second parameter) is skipped, so values are
				// never checked against it, unlike SQL Server, which rejects a parameter that the
				// list does not declare.
				foreach (var p in pars.Skip(2)) ps[p.Name] = p;
				sess.Run(pars.Count > 0 ? pars[0].V as string ?? "" : "", ps, w, true);
			}
			else { w.Error(2812, $"Could not find stored procedure '{proc ?? "#" + id}'."); w.Done(0xFE, 2, 0, 0); }
			if (!r.End) r.P++;
		}
	}

	static (object, ValueKind) Value(TdsReader r)
	{
		int t = r.U8();
		switch (t)
		{
			case 0x1F: return (null, ValueKind.None);
			case 0x30: return ((long)r.U8(), ValueKind.Int);
			case 0x32: return ((long)r.U8(), ValueKind.Bit);
			case 0x34: return ((long)(short)r.U16(), ValueKind.Int);
			case 0x38: return ((long)(int)r.U32(), ValueKind.Int);
			case 0x7F: return ((long)r.U64(), ValueKind.Int);
			case 0x3B: return ((double)BitConverter.ToSingle(r.Bytes(4)), ValueKind.Num);
			case 0x3E: return (BitConverter.ToDouble(r.Bytes(8)), ValueKind.Num);
			case 0x3C: case 0x7A: return (Money(r, t == 0x3C ? 8 : 4), ValueKind.Num);
			case 0x3D: case 0x3A: return (Dt(r, t == 0x3D ? 8 : 4), ValueKind.Date);
			case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
				{
					r.U8(); int n = r.U8();
					var c = t switch { 0x26 => ValueKind.Int, 0x68 => ValueKind.Bit, 0x6F => ValueKind.Date, 0x24 => ValueKind.Text, _ => ValueKind.Num };
					if (n == 0) return (null, c);
					object v = t switch
					{
						0x26 => n switch { 1 => (long)r.U8(), 2 => (long)(short)r.U16(), 4 => (long)(int)r.U32(), _ => (long)r.U64() },
						0x68 => r.U8() != 0 ? 1L : 0L,
						0x6D => n == 4 ? BitConverter.ToSingle(r.Bytes(4)) : BitConverter.ToDouble(r.Bytes(8)),
						0x6E => Money(r, n),
						0x6F => Dt(r, n),
						_ => new Guid(r.Bytes(16)).ToString().ToUpperInvariant()
					};
					return (v, c);
				}
			case 0x6A: case 0x6C:
				{
					r.U8(); r.U8(); int sc = r.U8(), n = r.U8();
					if (n == 0) return (null, ValueKind.Num);
					bool pos = r.U8() == 1; var bi = new BigInteger(r.Bytes(n - 1).Concat(new byte[] { 0 }).ToArray());
					double v = (double)bi / Math.Pow(10, sc);
					return (pos ? v : -v, ValueKind.Num);
				}
			case 0x28: case 0x2A:
				{
					int sc = t == 0x28 ? 0 : r.U8(), n = r.U8();
					if (n == 0) return (null, ValueKind.Date);
					long ticks = 0; int tl = t == 0x28 ? 0 : sc <= 2 ? 3 : sc <= 4 ? 4 : 5;
					if (tl > 0) ticks = (long)r.Le(tl) * (long)Math.Pow(10, 7 - sc);
					var dt = new DateTime(1, 1, 1).AddDays(r.Le(3)).AddTicks(ticks);
					return (Dates.Canon(dt), ValueKind.Date);
				}
			case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
				{
					int max = r.U16(); bool bin = t is 0xA5 or 0xAD; if (!bin) r.Bytes(5);
					byte[] b;
					if (max == 0xFFFF)
					{
						ulong total = r.U64();
						if (total == ulong.MaxValue) b = null;
						else { var ms = new MemoryStream(); for (uint k; (k = r.U32()) != 0;) ms.Write(r.Bytes((int)k)); b = ms.ToArray(); }
					}
					else { int n = r.U16(); b = n == 0xFFFF ? null : r.Bytes(n); }
					return Decode(b, t);
				}
			case 0x63: case 0x23: case 0x22:
				{
					r.U32(); if (t != 0x22) r.Bytes(5);
					uint n = r.U32();
					return Decode(n == uint.MaxValue ? null : r.Bytes((int)n), t);
				}
			// Parameters of types such as time (0x29) or datetimeoffset (0x2B) are refused with
			// error 8016 in this stub, while SQL Server accepts them.
			default: throw new SqlErr(8016, $"The SQL Server stand-in does not support parameter type 0x{t:X2}.");
		}
	}

	static (object, ValueKind) Decode(byte[] b, int t)
	{
		if (t is 0xA5 or 0xAD or 0x22) return (b, ValueKind.Other);
		if (b == null) return (null, ValueKind.Text);
		return (t is 0xE7 or 0xEF or 0x63 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b), ValueKind.Text);
	}

	static double Money(TdsReader r, int n)
	{
		long v = n == 4 ? (int)r.U32() : (long)((ulong)r.U32() << 32 | r.U32());
		return (double)(v / 10000m);
	}

	static string Dt(TdsReader r, int n)
	{
		DateTime d = n == 4 ? Dates.Base.AddDays(r.U16()).AddMinutes(r.U16())
							: Dates.Base.AddDays((int)r.U32()).AddTicks((long)Math.Round(r.U32() * (double)TimeSpan.TicksPerSecond / 300));
		return Dates.Canon(new DateTime(d.Ticks - d.Ticks % TimeSpan.TicksPerMillisecond));
	}
}
