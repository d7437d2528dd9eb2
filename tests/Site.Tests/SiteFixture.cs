/*
 * Runs the site for the test collection: start.sh is launched with a new temporary data folder and
 * its ports, then the fixture waits for the first output line and polls the home page until it
 * answers. Tests reach the site through `Browser` objects and read or change its data directly,
 * with `Db` on the SQLite file in the data folder and `Exec` over the SQL Server connection whose
 * port is read from Web.config. `Dispose` kills the whole process tree and deletes the data
 * folder, and `Xlsx` builds minimal workbooks for upload tests.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Site.Tests;

/// <summary>Starts the site with start.sh on a fresh database, stops it after the tests.</summary>
public sealed class SiteFixture : IDisposable
{
    /// <summary>
    /// These accounts are expected in the seed data.
    /// </summary>
    public const string Staff = "admin", StaffPassword = "admin123", Student = "2026001", StudentPassword = "123456";
    public string BaseUrl { get; }
    public string Root { get; }
    readonly string dataDir;
    readonly Process process;

    public SiteFixture()
    {
        // Five levels above the build output folder is taken to be the repository root, where
        // start.sh and src are.
        Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        // A new GUID-named folder gives each run an empty database.
        dataDir = Path.Combine(Path.GetTempPath(), "site-tests-" + Guid.NewGuid().ToString("N"));
        // The site and FastCGI ports can be overridden by environment variables, so parallel runs
        // can avoid clashes.
        var port = Environment.GetEnvironmentVariable("TEST_SITE_PORT") ?? "18080";
        BaseUrl = "http://127.0.0.1:" + port + "/";
        var psi = new ProcessStartInfo("bash", Path.Combine(Root, "start.sh")) { RedirectStandardOutput = true, RedirectStandardError = true };
        psi.Environment["DATA_DIR"] = dataDir;
        psi.Environment["SITE_PORT"] = port;
        psi.Environment["FCGI_PORT"] = Environment.GetEnvironmentVariable("TEST_FCGI_PORT") ?? "19000";
        process = Process.Start(psi)!;
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) Console.Error.WriteLine(e.Data); };
        process.BeginErrorReadLine();
        try
        {
            var line = process.StandardOutput.ReadLine();
            // The first stdout line must start with "Site:"; a null line means the script ended
            // without starting.
            Assert.True(line != null && line.StartsWith("Site:"), "start.sh did not start: " + line);
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
            for (var i = 0; ; i++)
            {
                // Connection errors are swallowed for the first 60 tries, one second apart; on try
                // 60 a failing request throws, and a non-success answer raises "did not answer".
                try { if (http.GetAsync(BaseUrl + "default.aspx").Result.IsSuccessStatusCode) break; }
                catch when (i < 60) { }
                if (i >= 60) throw new Exception("the site did not answer");
                Thread.Sleep(1000);
            }
        }
        catch { Dispose(); throw; }
    }

    public Browser NewBrowser() => new(BaseUrl);

    /// <summary>Logs a new browser in and returns it on the page login leads to.</summary>
    public Browser LogIn(string user, string password, out Page page)
    {
        var b = NewBrowser();
        page = b.Get("login.aspx").Post("logon", new() { ["log_username"] = user, ["log_password"] = password });
        return b;
    }

    /// <summary>Runs a query on the stand-in's database file and returns the first column of the first row.</summary>
    public object Db(string sql)
    {
        // Opens a new connection on each call, so each query sees data the site has committed.
        // SQLite returns integers as Int64, which is why tests compare with 1L, and the result is
        // null when no row is found.
        using var cn = new SqliteConnection("Data Source=" + Path.Combine(dataDir, "site.db"));
        cn.Open();
        using var cmd = cn.CreateCommand();
        cmd.CommandText = sql;
        return cmd.ExecuteScalar();
    }

    /// <summary>Runs T-SQL through the SQL Server stand-in, as the site does (for data no page writes).</summary>
    public void Exec(string sql)
    {
        var port = Regex.Match(File.ReadAllText(Path.Combine(Root, "src/Web.config")), @"127\.0\.0\.1,(\d+)").Groups[1].Value;
        using var cn = new SqlConnection($"Data Source=127.0.0.1,{port};User ID=sa;Password=site;Encrypt=false");
        cn.Open();
        using var cmd = new SqlCommand(sql, cn);
        cmd.ExecuteNonQuery();
    }

    public void Dispose()
    {
        // Each step ignores its own failure, so cleanup of the folder still runs when the process
        // is already gone.
        try { process.Kill(entireProcessTree: true); process.WaitForExit(10000); } catch { }
        try { Directory.Delete(dataDir, true); } catch { }
    }

    /// <summary>An .xlsx of rows "a,b;c,d" with the parts ExcelDataReader reads.</summary>
    public static byte[] Xlsx(string rows)
    {
        // Each ';' starts a row and each ',' a cell, so "h;RT-1,u,5" gives a header row and one
        // data row. Every cell is a bare <v> value, and the zip holds only the workbook, its
        // relationships and one sheet.
        const string S = "http://schemas.openxmlformats.org/", M = $" xmlns=\"{S}spreadsheetml/2006/main\"";
        var ms = new MemoryStream();
        using (var z = new ZipArchive(ms, ZipArchiveMode.Create))
            foreach (var (n, x) in new[] {
                ("workbook.xml", $"<workbook{M} xmlns:r=\"{S}officeDocument/2006/relationships\"><sheets><sheet sheetId=\"1\" r:id=\"r1\"/></sheets></workbook>"),
                ("_rels/workbook.xml.rels", $"<Relationships xmlns=\"{S}package/2006/relationships\"><Relationship Id=\"r1\" Target=\"s.xml\"/></Relationships>"),
                ("s.xml", $"<worksheet{M}><sheetData>{string.Concat(rows.Split(';').Select(r => $"<row>{string.Concat(r.Split(',').Select(c => $"<c><v>{c}</v></c>"))}</row>"))}</sheetData></worksheet>") })
                using (var w = new StreamWriter(z.CreateEntry("xl/" + n).Open())) w.Write(x);
        // ToArray still works once the archive has closed the stream, and disposing the archive
        // first writes its directory.
        return ms.ToArray();
    }
}

/// <summary>
/// Every class marked [Collection("site")] shares one `SiteFixture`, and xUnit does not run those
/// classes in parallel.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }
