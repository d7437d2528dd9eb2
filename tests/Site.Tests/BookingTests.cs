/*
 * End-to-end tests of booking through a real browser session: an admin session creates a fresh
 * unit and resources, students are added and logged in, and bookings are made by students, by
 * staff uploads or through the kiosk, then checked both in page text and in the database. Helpers
 * share the admin browser `a` and its key `k`, so `Staff` must run before `A`, `Student` or
 * `Plyy`. `Lock` reads the per-period flag row for a resource and day, and `Row` turns a grid row
 * into the index that GridView commands take.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests;

/// <summary>Booking, the kiosk and booking administration, each with its own unit, resources, students.</summary>
[Collection("site")]
public class BookingTests(SiteFixture site)
{
    static string Day(int n) => DateTime.Today.AddDays(n).ToString("yyyy-MM-dd");
    /// <summary>
    /// Returns the first query-string href containing s, with &amp;amp; decoded, ready to append to
    /// a page name; the result is empty when no such link exists.
    /// </summary>
    static string Link(Page p, string s) => Regex.Match(p.Html, "href=\"(\\?[^\"]*" + s + "[^\"]*)\"").Groups[1].Value.Replace("&amp;", "&");
    /// <summary>
    /// Splitting on "&lt;tr" and skipping two drops the text before the table and the header row,
    /// so the index counts data rows from 0. For example, rows bk5a then bk5b give "1" for bk5b,
    /// and a missing row gives "-1".
    /// </summary>
    static string Row(Page p, string s) => p.Html.Split("<tr").Skip(2).ToList().FindIndex(r => r.Contains(s)) + ""; // gv1 is the only table
    object Db(string sql) => site.Db(sql);
    string Id(int r) => Db($"select id from zy_list where bh='RK{r}'").ToString();
    object O(string col, string user) => Db($"select {col} from zy_orders where username='{user}'");
    /// <summary>
    /// Posts back the unit drop-down together with the date; the event target can be switched to
    /// the date box for pages that react to that control instead.
    /// </summary>
    static Page Pick(Page p, string unit, int day, string by = "pn_gldw") => p.PostBack(by, "", new() { ["pn_gldw"] = unit, ["pn_yydate"] = Day(day) });
    object Lock(int r, int day, int col) => Db($"select col{col} from zy_lock where zyid={Id(r)} and zytime='{Day(day)}'");
    /// <summary>
    /// The period check-box list is zero-based, so period 3 is posted as e_yycols$2 = "3".
    /// </summary>
    static Page Book(Page p, int day, int col) => p.Post("addusers", new() { ["e_yydate"] = Day(day), ["e_yycols$" + (col - 1)] = col + "" });
    /// <summary>
    /// Returns the preview page of a staff upload, one "resource code, account" pair per line;
    /// nothing is booked until `Book` posts addusers on it.
    /// </summary>
    Page Plyy(string lines) => A("jx_plyy.aspx").Post("upload", new() { ["add_users"] = lines });
    /// <summary>
    /// Opens the sign-in terminal in a new, unlogged browser, identified by the resource's
    /// controller address and a key.
    /// </summary>
    Page Kiosk(int ip, string key = "sign-7d41") => site.NewBrowser().Get($"Signin.aspx?ip=127.0.5.{ip}&key={key}");
    static string Sign(Page p, string code) => p.Post("logon", new() { ["e_signcode"] = code }).TextOf("msg_logon");
    Browser a;
    string k;
    Page A(string url) => a.Get(url + "?key=" + k);

    // staff; a new unit with resources RK{n} at 127.0.5.{n}
    void Staff(string unit, params int[] res)
    {
        // Every test starts here, so `a` and `k` belong to the admin session of the current test.
        a = site.LogIn("admin", "admin123", out var p);
        k = p.Key;
        A("bg_jxgl_zycsgl.aspx").PostBack("pn_adddw", "", new() { ["pn_dwcode"] = unit, ["pn_dwname"] = "馆" + unit });
        foreach (var n in res)
            A("opt_jx_zygl.aspx").PostBack("add").Post("e_submit", new() { ["e_gldw"] = unit, ["e_bh"] = "RK" + n, ["e_mc"] = "机RK" + n, ["e_kzqip"] = "127.0.5." + n, ["e_isopen"] = "on" });
    }

    // new students; the first logged in
    Browser Student(string names, out string key)
    {
        // Each name becomes "name,123456,name", so "bk5a\nbk5b" uploads two accounts whose
        // password is 123456; addusers then saves the preview.
        A("opt_xt_yhtj.aspx").Post("upload", new() { ["add_users"] = Regex.Replace(names, "\\w+", "$0,123456,$0") }).Post("addusers");
        var b = site.LogIn(names.Split('\n')[0], "123456", out _);
        // A logged-in visit to login.aspx lands on the user's own page, whose URL carries the
        // access key.
        key = (b.Get("login.aspx")).Key;
        return b;
    }

    [Fact]
    public void A_student_books_and_periods_are_taken()
    {
        Staff("BK1", 11);
        var s = Student("bk1", out var sk);
        // Reloads the booking list for unit BK1, two days ahead, each time it is called, so later
        // calls show the periods already taken.
        Page List() => Pick(s.Get("opt_xx_zyyy.aspx?key=" + sk), "BK1", 2);
        var p = s.Get("opt_xx_zyyy.aspx" + Link(List(), "zid=" + Id(11)));
        Assert.Equal("请选择预约时段", p.Post("e_submit").TextOf("e_msg"));
        // Books periods 1 and 3 only, which the lock flags below must show as 1, 0, 1.
        p = p.Post("e_submit", new() { ["e_yycols$0"] = "1", ["e_yycols$2"] = "3" });
        Assert.StartsWith(O("yycode", "bk1") + " (", p.TextOf("e_yycode"));
        Assert.Equal((1L, 0L, 1L), (Lock(11, 2, 1), Lock(11, 2, 2), Lock(11, 2, 3)));
        // One booking per person per day: a second request for period 2 on the same day is
        // refused.
        Assert.Equal("您当日已有预约，每人每天限预约一次", p.Post("e_submit", new() { ["e_yycols$1"] = "2" }).TextOf("e_msg"));
        p = List();
        Assert.Matches($"id=\"r{Id(11)}col1\"[^>]*disabled", p.Html);
        Assert.Contains("机RK11  " + Day(2), p.PostBack("pn_showmyorder").TextOf("gv1"));
        // Twenty older orders are written straight to the database to push the my-orders grid past
        // one page; its second page is then expected to hold the earliest of them.
        site.Exec(string.Concat(Enumerable.Range(1, 20).Select(i => $"insert into [zy_orders] (zyid, username, zytime) values ({Id(11)}, 'bk1', '2020-01-{i:00}');")));
        Assert.Contains("2020-01-01", p.PostBack("pn_showmyorder").PostBack("gv1", "Page$2").TextOf("gv1"));
    }

    [Fact]
    public void The_walk_books_day_place_device_periods()
    {
        Staff("BK2", 12);
        // The angle brackets check encoding: `TextOf` strips anything shaped like a tag, so "<2>"
        // survives in the text only if the page HTML-encodes the name.
        site.Exec("update [zy_dw] set name=N'馆<2>' where code='BK2'");
        var s = Student("bk2", out var sk);
        var p = s.Get("bg_xxgl_zyyy_clz.aspx?key=" + sk);
        // The walk must go day, then unit, then resource, because each step's link only exists on
        // the page the previous step returned.
        foreach (var step in new[] { "date=" + Day(1), "gldw=BK2", "zid=" + Id(12) })
        {
            if (step == "gldw=BK2") Assert.Contains("[BK2] 馆<2>", p.TextOf("selroom"));
            p = s.Get("bg_xxgl_zyyy_clz.aspx" + Link(p, step));
        }
        Assert.EndsWith("预约场所：[BK2] 馆<2>", p.TextOf("pn_msg"));
        Assert.Equal("请选择预约时段", p.Post("e_submit").TextOf("e_msg"));
        // Period 8 is check box index 7.
        Assert.Contains("成功保存信息", p.Post("e_submit", new() { ["e_yycols$7"] = "8" }).TextOf("e_msg"));
        Assert.Equal(1L, Lock(12, 1, 8));
    }

    [Fact]
    public void The_kiosk_signs_in_the_right_code()
    {
        Staff("BK3", 13);
        // Books bk3 for today's first period through a staff upload, giving the order the sign
        // code used below.
        Book(Plyy("RK13,bk3"), 0, 1); // code 666666
        var p = Kiosk(13);
        Assert.Equal(("机RK13", "bk3"), (p.TextOf("e_macname"), p.TextOf("e_ordername")));
        // A wrong code leaves the signed flag at 0.
        Assert.Equal(("预约码错误或已签到，签到失败", 0L), (Sign(p, "000000"), O("signed", "bk3")));
        Assert.Equal(("签到成功", 1L), (Sign(p, "666666"), O("signed", "bk3")));
        // With a wrong terminal key, no machine is shown and signing in is refused.
        p = Kiosk(13, "wrong");
        Assert.Equal(("", "终端未登记或密钥错误，不能签到"), (p.TextOf("e_macname"), Sign(p, "666666")));
    }

    [Fact]
    public void Staff_book_lines_or_a_file()
    {
        Staff("BK4", 14, 15);
        // Comma and tab both split a line; NOPE matches no resource, so the preview shows it with
        // id 0.
        var p = Plyy("RK14,bk4a\nNOPE,bk4b\nRK15\tbk4c");
        Assert.Matches($"RK14\\s+bk4a\\s+{Id(14)}\\s+NOPE\\s+bk4b\\s+0\\s+RK15\\s+bk4c\\s+{Id(15)}", p.TextOf("gv2"));
        // Only the two lines with a known resource are booked.
        Assert.Equal("新增 2 个预约记录", Book(p, 5, 3).TextOf("e_msg"));
        Assert.Equal((Day(5), 1L, 1L), (O("zytime", "bk4c"), Lock(14, 5, 3), Lock(15, 5, 3)));
        // The file's first row is a header; the third column holds 0, yet the preview shows RK14's
        // real id, looked up from its code.
        p = A("jx_plyy.aspx").Post("upload", null, new() { ["e_file"] = ("a.xlsx", SiteFixture.Xlsx("a,b,c;RK14,bk4d,0")) });
        Assert.Matches($"RK14\\s+bk4d\\s+{Id(14)}", p.TextOf("gv2"));
        // RK14 period 3 on that day is already taken, so nothing is added.
        Assert.Equal("新增 0 个预约记录", Book(p, 5, 3).TextOf("e_msg")); // period taken
    }

    [Fact]
    public void Approval_toggles_batch_and_delete()
    {
        Staff("BK5", 16, 17);
        Student("bk5a\nbk5b", out _);
        Book(Plyy("RK16,bk5a\nRK17,bk5b"), 0, 1);
        // Signing bk5a in at the kiosk is what later protects its order from the batch delete.
        Sign(Kiosk(16), "666666");
        // Shows the approval flag of both orders as "bk5a|bk5b"; an empty side means that order is
        // gone.
        string Sh() => $"{O("issh", "bk5a")}|{O("issh", "bk5b")}";
        var p = Pick(A("bg_jxgl_yysp.aspx"), "BK5", 0);
        // Without a command, the batch form is posted with both grid rows ticked (ctl02 and ctl03
        // are the first two data rows); with one, that grid command goes to the row holding ex.
        // Either way p becomes the answer, so the next call reads fresh rows.
        string Op(string ex, string cmd = null) => (p = cmd == null ? p.Post("sel_submit", new() { ["sel_ex"] = ex, ["gv1$ctl02$sel"] = "on", ["gv1$ctl03$sel"] = "on" })
            : p.PostBack("gv1", cmd + Row(p, ex))).TextOf("msg_panel");
        // Select on a row toggles its approval, here bk5b from 0 to 1.
        Assert.Equal(("操作成功", "0|1"), (Op("bk5b", "Select$"), Sh()));
        Assert.Equal(("已批量处理 2 条记录", "1|1"), (Op("sh"), Sh()));
        Assert.Equal(("已批量处理 2 条记录", "0|0"), (Op("nsh"), Sh()));
        Assert.Equal(("已批量处理 1 条记录", "0|"), (Op("del"), Sh())); // bk5a signed
        // Deleting a single order also clears its period lock.
        Assert.Equal(("删除预约并释放资源成功", "|", 0L), (Op("bk5a", "Delete$"), Sh(), Lock(16, 0, 1)));
    }

    [Fact]
    public void Units_added_edited_closed_kept()
    {
        Staff("BK6", 18);
        var p = A("bg_jxgl_zycsgl.aspx");
        string Add(string code) => p.PostBack("pn_adddw", "", new() { ["pn_dwcode"] = code, ["pn_dwname"] = "x" }).TextOf("msg_panel");
        // An empty code is refused before the duplicate check; BK6 already exists.
        Assert.Equal(("单位代码、名称不可为空", "该单位代码/名称已被占用，请查证后重试"), (Add(""), Add("BK6")));
        Assert.Equal("成功保存信息", p.PostBack("gv1", "Select$" + Row(p, "馆BK6"))
            .Post("e_submit", new() { ["e_csmc"] = "新馆BK6", ["e_zby"] = "王", ["e_zbydh"] = "123", ["e_autosh"] = "on", ["e_times$1"] = Day(1) }).TextOf("e_msg"));
        // isautosh reads as 1, and zytime comes from the closed-day table joined on the unit code.
        Assert.Equal("新馆BK6王1231" + Day(1), Db("select name||zby||zbydh||isautosh||zytime from zy_dw join zy_dwlock on zydw=code where code='BK6'"));
        Assert.Matches("checked[^>]*value=\"" + Day(1), p.PostBack("gv1", "Select$" + Row(p, "馆BK6")).Html);
        var list = Pick(A("opt_xx_zyyy.aspx"), "BK6", 1);
        // The booking list for the closed day refuses bookings.
        Assert.Equal("是日闭馆，不可预约", list.TextOf("msg_panel"));
        // A unit with resources cannot be deleted, and the count confirms that the row is kept.
        Assert.Equal("该管理单位名下有资源登记，不能删除", p.PostBack("gv1", "Delete$" + Row(p, "馆BK6")).TextOf("msg_panel"));
        Assert.Equal(1L, Db("select count(*) from zy_dw where code='BK6'"));
    }

    [Fact]
    public void The_seat_list_shows_bookings()
    {
        Staff("BK7", 19, 20);
        // Books the seeded student for period 3 six days ahead.
        Book(Plyy("RK19,2026001"), 6, 3);
        // Here the list reacts to the date control, so the postback targets pn_yydate.
        var gv = Pick(A("jx_zxgl.aspx"), "BK7", 6, "pn_yydate").TextOf("gv1");
        Assert.Matches("机RK19\\s+2026001\\s+张三\\s+13900000002\\s+第三节\\s+666666", gv);
        // Resources without a booking are still listed.
        Assert.Contains("机RK20", gv);
    }
}
