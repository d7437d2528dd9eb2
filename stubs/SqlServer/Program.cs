// Stand-in for Microsoft SQL Server, used because SQL Server can't be had here.
// It speaks enough of the TDS protocol (7.4, no encryption) for Mono's System.Data.SqlClient and
// SqlDataSource, rewrites the T-SQL it receives to SQLite and runs it on a SQLite file
// (Microsoft.Data.Sqlite), typing results as SQL Server would.
// Usage: dotnet SqlServer.dll --port 14330 --db data/site.db [--init schema.sql --init seed.sql ...]
// The --init scripts (T-SQL, optional GO separators) run only when the database file is new.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

static class Program
{
	static int Main(string[] args)
	{
		int port = 14330; string db = null; var inits = new List<string>();
		for (int i = 0; i + 1 < args.Length; i += 2)
			switch (args[i])
			{
				case "--port": port = int.Parse(args[i + 1]); break;
				case "--db": db = args[i + 1]; break;
				case "--init": inits.Add(args[i + 1]); break;
				default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
			}
		if (db == null) { Console.Error.WriteLine("usage: SqlServer --port N --db FILE [--init SCRIPT.sql]..."); return 2; }
		db = Path.GetFullPath(db);
		Directory.CreateDirectory(Path.GetDirectoryName(db));
		bool fresh = !File.Exists(db) || new FileInfo(db).Length == 0;
		using (var s = new Session(db))
		{
			s.Exec("PRAGMA journal_mode=WAL");
			if (fresh)
				foreach (var f in inits)
					foreach (var batch in Regex.Split(File.ReadAllText(f), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
					{
						var err = s.Run(batch, new(), new TdsWriter(), false);
						if (err == null) continue;
						Console.Error.WriteLine($"{f}: error {err.Number}: {err.Message}");
						s.Dispose();
						foreach (var x in new[] { "", "-wal", "-shm" }) File.Delete(db + x);
						return 1;
					}
		}
		var l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, database {db}");
		while (true)
		{
			var c = l.AcceptTcpClient(); c.NoDelay = true;
			new Thread(new TdsConn(c, db).Run) { IsBackground = true }.Start();
		}
	}
}
