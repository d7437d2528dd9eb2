/*
 * Staff pages for resources, semesters, statistics, students and departments, plus the Excel
 * export, exercised by one admin browser that each test logs in on first use. Grid actions are
 * found by the row that shows a given cell: `Arg` builds a link command such as Select$3, and
 * `Img` gives an image button's field name for `Post`. Results are checked in page text, with
 * whitespace folded by `GridText`, and in the database through `site.Db`. `Exported` relies on the
 * same browser and key, so it needs `Open` to have run first.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests;

/// <summary>Resources and their import, semesters, statistics, students, departments, Export.</summary>
[Collection("site")]
public class ResourceTests(SiteFixture site)
{
    /// <summary>
    /// A missing grid gives "", so Contains checks fail cleanly instead of throwing.
    /// </summary>
    static string GridText(Page p, string id = "gv1") => Regex.Replace(p.TextOf(id) ?? "", "\\s+", " ");
    /// <summary>
    /// Pairs its arguments up, so ("a","1","b","2") becomes a→1, b→2.
    /// </summary>
    static Dictionary<string, string> Form(params string[] kv) => kv.Chunk(2).ToDictionary(a => a[0], a => a[1]);
    // a grid command on the row showing cell: a link's argument (Select$3) or an image button's name
    static string Row(Page p, string cell) => Regex.Match(p.Html, "<tr[^>]*>(?:(?!<tr).)*?>" + cell + "<", RegexOptions.Singleline).Value;
    /// <summary>
    /// For example, a row containing "Select$3" gives "Select$3"; without a match, only "Select$"
    /// is left.
    /// </summary>
    static string Arg(Page p, string cmd, string cell) => cmd + "$" + Regex.Match(Row(p, cell), cmd + "\\$(\\d+)").Groups[1].Value;
    /// <summary>
    /// Returns the name attribute of the first input in the row whose alt starts with alt; posting
    /// that name presses the image button.
    /// </summary>
    static string Img(Page p, string cell, string alt) => Regex.Match(Row(p, cell), "name=\"([^\"]*)\"[^>]*alt=\"" + alt).Groups[1].Value;
    Browser b; string key;
    /// <summary>
    /// Logs in only once per test-class instance; key keeps the whole query, such as "?key=…", so
    /// it is appended straight to the page name.
    /// </summary>
    Page Open(string url)
    {
        if (b == null) { b = site.LogIn(SiteFixture.Staff, SiteFixture.StaffPassword, out var my); key = my.Url.Query; }
        return b.Get(url + key);
    }
    /// <summary>
    /// Filters the resource list by type through the type drop-down's postback.
    /// </summary>
    Page Type(string t) => Open("opt_jx_zygl.aspx").PostBack("pn_lx", "", Form("pn_lx", t));

    [Fact]
    public void Resources_list_add_edit_and_stay_while_booked()
    {
        Assert.Contains("PC-001", GridText(Open("opt_jx_zygl.aspx")));
        // The add form opens already filtered to this type.
        var form = Type("会议室").PostBack("add");
        var v = Form("e_type", "会议室", "e_bh", "RT-1", "e_mc", "一号", "e_kzqip", "ip81");
        form.Post("e_submit", v);
        // Posting the same form page a second time is caught as a repeated submit.
        Assert.Contains("系统已经处理，请勿重复提交", form.Post("e_submit", v).Text);
        var l = Type("会议室");
        Assert.DoesNotContain("PC-001", GridText(l));
        // Edits RT-1's name and capacity, then returns to the list to see the row.
        l = l.PostBack("gv1", Arg(l, "Select", "RT-1")).Post("e_submit", Form("e_mc", "二号", "e_ksyrs", "30")).PostBack("pn_back");
        Assert.Contains("01 会议室 RT-1 二号 30", GridText(l));
        var id = site.Db("select id from zy_list where bh='RT-1'");
        // A booking file that names the resource by its id gives RT-1 a booking, which should
        // block its deletion.
        var y = Open("jx_plyy.aspx").Post("upload", null, new() { ["e_file"] = ("b.xlsx", SiteFixture.Xlsx($"h;RT-1,u,{id}")) });
        // The period box is posted with the value the page itself gives it.
        y.Post("addusers", Form("e_yycols$0", y.ValueOf("e_yycols$0")));
        Assert.Contains("不能删除有预约记录的资源", l.PostBack("gv1", Arg(l, "Delete", "RT-1")).Text);
        Assert.Equal(id, site.Db("select id from zy_list where bh='RT-1'"));
    }

    [Fact]
    public void Resources_import_from_lines_or_a_file_after_a_preview()
    {
        var p = Open("opt_jx_zygl.aspx").PostBack("pn_import");
        // Uploading with neither lines nor a file only asks for a file.
        Assert.Contains("请按要求选择导入文件", p.Post("upload").Text);
        var pre = p.Post("upload", Form("add_users", "ip83,IM-1,导一,实验室,B\r\nip84\tIM-2\t导二\t实验室\tB"));
        Assert.Contains("ip84 IM-2 导二 实验室 B", GridText(pre, "add_list"));
        // The preview alone writes nothing.
        Assert.Equal(0L, site.Db("select count(*) from zy_list where bh like 'IM-%'"));
        pre.Post("addusers");
        p.Post("upload", null, new() { ["e_file"] = ("r.xlsx", SiteFixture.Xlsx("h;ip85,IM-3,导三,实验室,C")) }).Post("addusers");
        var list = GridText(Type("实验室"));
        Assert.Contains("01 实验室 IM-2 导二 1 B ip84", list);
        Assert.Contains("01 实验室 IM-3 导三 1 C ip85", list);
    }

    [Fact]
    public void Semesters_add_edit_and_keep_the_current_one()
    {
        var p = Open("opt_jx_jxsd.aspx").PostBack("add");
        // A new semester is added as a row shown as "new", then edited and marked current.
        var l = p.PostBack("gv1", Arg(p, "Select", "new")).Post("e_submit", Form("e_xqdm", "2098-1", "e_xqmc", "测", "e_weeks", "18",
            "e_xksj_str", "2098-09-01", "e_xksj_end", "2099-01-15", "e_iskkxq", "on")).PostBack("pn_back");
        var now = "select group_concat(code||name||weeks||xqstr||xqend) from code_xq where iskkxq=1";
        // Marking it current leaves it as the only current semester.
        Assert.Equal("2098-1测182098-09-012099-01-15", site.Db(now));
        // The current semester cannot be deleted.
        Assert.Contains("不能删除活动学期", l.PostBack("gv1", Arg(l, "Delete", "2098-1")).Text);
        // the seed semester becomes current again, then the test's one can go
        l = l.PostBack("gv1", Arg(l, "Select", "2026-2027-1")).Post("e_submit", Form("e_iskkxq", "on")).PostBack("pn_back");
        // It can be deleted once the seed semester is current again.
        l.PostBack("gv1", Arg(l, "Delete", "2098-1"));
        Assert.StartsWith("2026-2027-1", site.Db(now + " or code='2098-1'").ToString());
    }

    [Fact]
    public void Statistics_count_users_devices_bookings_and_logins()
    {
        object N(string t) => site.Db("select count(*) from " + t);
        var p = Open("opt_jx_tjbb.aspx");
        // The summary row must equal the live table counts.
        Assert.Contains($"用户数 {N("sys_users")} 设备数 {N("zy_list")} 预约数 {N("zy_orders")}", GridText(p));
        var n = N($"sys_logs where operation='Log' and time like '{DateTime.Today:yyyy-MM-dd}%'");
        // Today's row gives the number of login log entries dated today.
        Assert.Contains($"{DateTime.Today:yyyy/MM/dd} {n}", GridText(p.PostBack("sc_stat")));
    }

    [Fact]
    public void Students_by_department_and_name_shown_and_exported()
    {
        var p = Open("opt_xscx.aspx");
        Assert.Contains("信息工程学院 2026001 张三", GridText(p));
        // Choosing department 02 drops the seeded student, and so does a name search that does not
        // match.
        Assert.DoesNotContain("张三", GridText(p.PostBack("sc_yx", "", Form("sc_yx", "02"))));
        Assert.DoesNotContain("张三", GridText(p.Post("sc_submit", Form("sc_yx", "01", "sc_value", "李"))));
        p = p.Post("sc_submit", Form("sc_yx", "01", "sc_value", "张"));
        var s = p.PostBack("gv1", Arg(p, "Select", "2026001"));
        // Selecting a student opens the detail page.
        Assert.EndsWith("/opt_xx_xxhz.aspx", s.Url.AbsolutePath);
        Assert.Contains("11010120080101001x", s.Text);
        Assert.Contains("2026001 张三", GridText(Exported(Open("opt_xscx.aspx").Post("sc_submit", Form("sc_value", "张三")), "export", out _)));
    }

    [Fact]
    public void Departments_list_add_edit_and_delete_by_their_rules()
    {
        var p = Open("jx_yxsz.aspx");
        Assert.Contains("01 信息工程学院 学工 主校区", GridText(p));
        // The campus field filters the list, so only the east-side department shows.
        var east = GridText(p.Post("pn_search", Form("pn_type", "", "pn_fid", "东校区")));
        Assert.True(east.Contains("02 经济管理学院") && !east.Contains("信息工程学院"), east);
        var e = p.PostBack("pn_add");
        // Codes need at least two characters, and a code already in use is refused.
        Assert.Contains("至少两位单位编号", e.Post("e_save", Form("e_code", "7", "e_name", "测")).Text);
        Assert.Contains("该单位编号已被使用", e.Post("e_save", Form("e_code", "01", "e_name", "测")).Text);
        e.Post("e_save", Form("e_code", "77", "e_name", "测", "e_type", "勤工", "e_fid", "东校区"));
        p = Open("jx_yxsz.aspx").Post("pn_search", Form("pn_type", "勤工"));
        p.Post(Img(p, "77", "Select")).Post("e_save", Form("e_name", "测二"));
        Assert.Equal("测二勤工东校区", site.Db("select name||type||f_id from code_dw_yx where code='77'"));
        p = Open("jx_yxsz.aspx").Post("pn_search", Form("pn_type", ""));
        // A department with dependent data cannot be deleted.
        Assert.Contains("已存在附属数据，不能删除", p.Post(Img(p, "01", "Delete")).Text);
        p.Post(Img(p, "77", "Delete"));
        // A count of 2 means exactly one of the three codes has gone.
        Assert.Equal(2L, site.Db("select count(*) from code_dw_yx where code in ('00','01','77')"));
    }

    [Fact]
    public void Export_refuses_a_wrong_key_or_a_student_and_shows_a_titled_grid()
    {
        // Export.aspx checks the key first and then the user's right, and says which check failed
        // in its head element.
        Assert.Contains("验证码错误", site.NewBrowser().Get("Export.aspx?key=x&title=t").TextOf("head"));
        var s = site.LogIn(SiteFixture.Student, SiteFixture.StudentPassword, out var my);
        Assert.Contains("权限检查未通过", s.Get("Export.aspx" + my.Url.Query + "&title=t").TextOf("head"));
        // Export shows the list as it was last filtered, so other types such as PC-001 are absent.
        var x = Exported(Type("多媒体教室"), "pn_export", out _);
        Assert.Equal("清单", x.TextOf("head"));
        Assert.Contains("3 01 多媒体教室 JS-101", GridText(x));
        Assert.DoesNotContain("PC-001", GridText(x));
    }

    [Fact]
    public void Export_gives_an_xls_of_the_listed_rows_and_the_site_stays_up()
    {
        var l = Type("多媒体教室");
        Exported(l, "pn_export", out var xls);
        // The legacy .xls reader needs the code-page encodings registered first.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        using var r = ExcelDataReader.ExcelReaderFactory.CreateReader(new MemoryStream(xls));
        while (r.Name != "tmp") Assert.True(r.NextResult());
        var rows = new List<string[]>();
        while (r.Read()) rows.Add(Enumerable.Range(0, r.FieldCount).Select(i => r.GetValue(i)?.ToString()).ToArray());
        Assert.Equal(new[] { "序号", "编号", "管理单位", "类型", "设备编号" }, rows[0][..5]);
        // The sheet has a header row plus exactly the number of records the list reports.
        Assert.Equal(int.Parse(l.TextOf("recordcount")), rows.Count - 1);
        for (var i = 1; i < rows.Count; i++)
        {
            Assert.Equal(i + "", rows[i][0]);
            // Every middle cell of the row, joined with spaces, must appear in the grid.
            Assert.Contains(string.Join(" ", rows[i][1..^1]), GridText(l));
        }
        Assert.Contains("JS-101", GridText(Open("opt_jx_zygl.aspx")));
    }

    /// <summary>Presses 导出 on a listed page: the browser follows the redirects to the .xls; then Export.aspx with a title.</summary>
    Page Exported(Page listed, string link, out byte[] xls)
    {
        // The export postback is followed through redirects, so x is the downloaded file itself.
        var x = listed.PostBack(link);
        Assert.EndsWith("/upfiles/u7k2q9/temp/1.xls", x.Url.AbsolutePath);
        xls = x.Body;
        // Opens Export.aspx in the same session with a title, showing the grid the export stored.
        return b.Get("Export.aspx" + key + "&title=清单");
    }
}
