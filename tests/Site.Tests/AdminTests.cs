/*
 * Tests for the administration pages: notices, the log, the menu and its rights, the IP blacklist
 * and user management. Each test logs in as the staff account through Open and drives the WebForms
 * pages, where Post presses a button, PostBack raises an event target with an argument such as
 * "Edit$0", and Form builds the posted values. Row locates a grid row by its text and gives the
 * index that those event arguments need. Results are checked both on the page and in the shared
 * database read through site.Db. Records created here carry a 7 in their names and are deleted
 * again by the tests that make them.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests;

/// <summary>Notices, the system log, the menu and its rights, the IP blacklist, users and their import.</summary>
[Collection("site")]
public class AdminTests(SiteFixture site)
{
    Page Open(string page, out Browser b)
    {
        // my.Key is the access code that every staff page needs in its query string.
        b = site.LogIn(SiteFixture.Staff, SiteFixture.StaffPassword, out var my);
        return b.Get(page + "?key=" + my.Key);
    }

    /// <summary>The login page's answer (用户信息校验结果 for an account let in with incomplete info).</summary>
    string Login(string user, string password)
    {
        // The page the login ends on is returned whole, so callers can look for the check-result
        // text.
        site.LogIn(user, password, out var page);
        return page.Html;
    }

    /// <summary>The index and HTML of the gv1 row holding a text.</summary>
    static (int index, string html) Row(Page p, string text)
    {
        // Takes the first table that follows an id ending in _gv1 and splits it into tr rows; the
        // header row comes first, so the match index minus one is the grid row index, e.g. a text
        // in the third tr gives index 1. A text that is not found gives index -2 and empty HTML.
        var rows = Regex.Matches(Regex.Match(p.Html, "_gv1\".*?</table>", RegexOptions.Singleline).Value, "<tr.*?</tr>", RegexOptions.Singleline).ToList();
        var i = rows.FindIndex(m => m.Value.Contains(text));
        return (i - 1, i < 0 ? "" : rows[i].Value);
    }

    /// <summary>Posted values by control id, "id=value&amp;…"; an id without "=" unchecks its box.</summary>
    static Dictionary<string, string> Form(string fields) => fields.Split('&').Select(f => f.Split('=', 2)).ToDictionary(f => f[0], f => f.Length > 1 ? f[1] : null);

    [Fact]
    public void A_notice_is_added_with_an_attachment_found_edited_and_deleted_to_the_recycle_bin()
    {
        // An empty file field named none, for saves that carry no attachment.
        Dictionary<string, (string, byte[])> noFile = new() { ["e_annex"] = ("none", []) };
        // A title without a column is refused.
        var p = Open("opt_xxfb.aspx", out _).Post("Insert").Post("sm_save", Form("e_title=notice7"), noFile);
        Assert.Equal("栏目、标题不能为空", p.TextOf("msg_postinf"));
        var edit = Form("e_flm=01&e_lm=0101&e_title=notice7");
        // The postback on e_flm fills the sub-column list before e_lm=0101 is chosen; the save
        // attaches a one-byte a.txt.
        p = p.PostBack("e_flm", "", Form("e_flm=01")).Post("sm_save", edit, new() { ["e_annex"] = ("a.txt", [55]) });
        Assert.Equal("新增信息成功，请返回", p.TextOf("msg_postinf"));
        Assert.Contains("notice7", site.NewBrowser().Get("default.aspx").TextOf("post"));
        var search = Form("pn_flm=01&pn_lm=0101&keyword=notice7");
        p = p.Post("Back").PostBack("pn_flm", "", Form("pn_flm=01")).Post("pn_sch", search).PostBack("gv", "Edit$0");
        // The annex column holds the stored file name followed by a comma; the edit page shows
        // that name with .txt added.
        Assert.Contains(site.Db("select annex from posts where title='notice7'").ToString().TrimEnd(',') + ".txt", p.TextOf("e_annexinf"));
        edit["e_title"] = "notice7b";
        Assert.Equal("编辑信息成功，请返回", p.Post("sm_save", edit, noFile).TextOf("msg_postinf"));
        Assert.Equal("成功删除附件", p.Post("fileclear", edit, noFile).TextOf("msg_fileup"));
        var blank = p.Post("Back").Post("Insert");
        // A new notice opened after editing starts with an empty title and no attachment, so
        // nothing carries over from the edited record.
        Assert.Equal(("", ""), (blank.Fields()[blank.Name("e_title")], blank.TextOf("e_annexinf")));
        p = p.Post("Back").Post("pn_sch", search).PostBack("gv", "Delete$0");
        Assert.Equal("成功删除信息到回收站", p.TextOf("msg_panel"));
        // Deleting to the recycle bin keeps the row but sets sort to 00XX and empties annex.
        Assert.Equal("00XX|", site.Db("select sort||'|'||annex from posts where title='notice7b'"));
        Assert.DoesNotContain("notice7", site.NewBrowser().Get("default.aspx").TextOf("post"));
    }

    [Fact]
    public void The_log_is_filtered_a_row_shows_its_user_and_the_login_statistics_add_up()
    {
        var p = Open("opt_xtrz.aspx", out var b);
        // A request with a wrong key is logged as 访问码错误 bad7; the page is then reloaded with the
        // good key.
        b.Get("opt_xtrz.aspx?key=bad7");
        p = b.Get(p.Url.PathAndQuery);
        var filter = Form($"operation=Key&thepage=opt_xtrz.aspx&ip=127.0.0.1&contents=访问码错误 bad7&theobject=1&thedate={DateTime.Today:yyyy-MM-dd}");
        Assert.Equal("2", p.PostBack("sc_submit", "", filter).TextOf("recordcount")); // the page's and the master's key checks
        // Changing any one field of the filter to a value that does not match gives no rows, so
        // every field is applied.
        foreach (var (field, value) in Form($"operation=Log&thepage=zhwh.aspx&ip=10.0.0.7&contents=bad8&theobject=2&thedate={DateTime.Today.AddDays(-1):yyyy-MM-dd}"))
            Assert.Equal("0", p.PostBack("sc_submit", "", new(filter) { [field] = value }).TextOf("recordcount"));
        filter = new(filter) { ["operation"] = "Log", ["thepage"] = "", ["contents"] = "" };
        // Select$0 on the first Log row shows the admin user's details and a link to his summary.
        p = p.PostBack("sc_submit", "", filter).PostBack("gv1", "Select$0", filter);
        Assert.Equal("用户信息：admin sir 管理员 13800000001", p.TextOf("msg_userinf"));
        Assert.Contains("opt_xx_xxhz.aspx?fid=7&amp;uid=1&amp;key=" + p.Key, p.Html);
        var days = " from (select count(*) c from sys_logs where operation in ('Log','Sso') group by substr(time,1,10))";
        // The statistics are the highest, lowest and average daily counts of Log and Sso entries,
        // computed here the same way.
        Assert.Equal($"Max:{site.Db("select max(c)" + days)}, Min:{site.Db("select min(c)" + days)}, Avg:{site.Db("select cast(avg(c) as int)" + days)}",
            p.PostBack("sc_stat").TextOf("msg_panel"));
    }

    [Fact]
    public void A_menu_row_is_added_edited_moved_and_deleted_the_menu_follows_and_find_lists_unlinked_pages()
    {
        var top = Form("pn_lm=");
        // A top-level group (empty pn_lm) with sort order 90, open to admin.
        var p = Open("opt_xt_gngl.aspx", out var b).Post("add", top).Post("clk_save", Form("lmtitle=group7&lmtaxis=90&lmroles$0=admin"));
        var id = site.Db("select id from sys_sorts where title='group7'");
        var parent = Form("pn_lm=" + id);
        p = b.Get(p.Url.PathAndQuery).PostBack("pn_lm", "", parent).Post("add", parent)
            .Post("clk_save", Form($"lmfid={id}&lmtitle=menu7&lmlink=opt_gn7.aspx&lmroles$0=admin"));
        Assert.Equal("新增栏目信息成功", p.TextOf("sysmsg"));
        p = p.Post("Back", parent);
        Assert.Contains("menu7", p.TextOf("nav"));
        Assert.Matches("<td>X</td>\\s*</tr>$", Row(p, "menu7").html);
        p = p.PostBack("pn_lm", "", top);
        // A group that still has a child row cannot be deleted.
        Assert.StartsWith("删除失败(也许有下挂栏目)", p.PostBack("gv1", "Delete$" + Row(p, "group7").index, top).TextOf("msg_panel"));
        p = p.PostBack("pn_lm", "", parent).PostBack("gv1", "Edit$0", parent)
            .Post("clk_save", Form("lmfid=1&lmtitle=menu7b&lmtaxis=91&lmbody=text7&lmspuser=u7&lmlink=opt_gn8.aspx&lmroles$0&lmroles$2=stu"));
        Assert.Equal("栏目信息更新成功", p.TextOf("sysmsg"));
        const string row = "select f_id||'|'||title||'|'||taxis||'|'||body||'|'||roles||'|'||spuserlist||'|'||link from sys_sorts where title='menu7b'";
        Assert.Equal("1|menu7b|91|text7|, stu|u7|opt_gn8.aspx", site.Db(row));
        var list = Form("pn_lm=1");
        p = p.Post("Back").PostBack("pn_lm", "", list);
        Assert.DoesNotContain("menu7", p.TextOf("nav"));
        var i = Row(p, "menu7b").index;
        // Up lowers the sort order by one (91 to 90) and Down raises it back.
        p = p.PostBack("gv1", "Up$" + i, list);
        Assert.StartsWith("1|menu7b|90|", site.Db(row).ToString());
        p = p.PostBack("gv1", "Down$" + i, list);
        Assert.StartsWith("1|menu7b|91|", site.Db(row).ToString());
        Assert.StartsWith("删除成功", p.PostBack("gv1", "Delete$" + i, list).TextOf("msg_panel"));
        p = p.PostBack("pn_lm", "", top);
        // Once its child has gone, the group deletes.
        Assert.StartsWith("删除成功", p.PostBack("gv1", "Delete$" + Row(p, "group7").index, top).TextOf("msg_panel"));
        // find: the blacklist page's row unlinked lists its file; a short link (opt_hmd.aspx) is mended to the file's name
        var system = Form("pn_lm=5");
        // Edits the link of the IP blacklist row, goes back and runs find, leaving p on the find
        // result.
        Page Relink(string link)
        {
            p = p.PostBack("pn_lm", "", system);
            p = p.PostBack("gv1", "Edit$" + Row(p, "IP黑名单").index, system).Post("clk_save", Form("lmfid=5&lmlink=" + link));
            return p = p.Post("Back", system).Post("find", system);
        }
        Assert.Equal("未发现新功能", p.Post("find").TextOf("msg_panel"));
        // With its link emptied, the blacklist page file is listed as unlinked.
        Assert.Equal("新功能文件：opt_xt_hmd.aspx,", Relink("").TextOf("msg_panel"));
        // The short link is mended to the file's full name and counted as one updated page.
        Assert.Equal("未发现新功能【自动更新 1 功能页】", Relink("opt_hmd.aspx").TextOf("msg_panel"));
        // The row ends with its full link and admin role, as it had before the test.
        Assert.Equal("opt_xt_hmd.aspx|, admin", site.Db("select link||'|'||roles from sys_sorts where title='IP黑名单'"));
    }

    [Fact]
    public void The_blacklist_check_adds_ips_with_over_20_injection_logs_which_are_toggled_deleted_and_cleared()
    {
        var p = Open("opt_xt_hmd.aspx", out _);
        // Clearing an empty blacklist reports failure.
        Assert.Equal("清空黑名单失败，请重试", p.Post("DeleteAll").TextOf("pn_msg"));
        // 21 logged injections for .77 and one for .78, so only .77 passes the over-20 check.
        site.Exec(string.Concat(Enumerable.Repeat("insert into [sys_logs] (time, ip, operation) values (getdate(), '127.0.0.77', 'Inj');", 21)));
        site.Exec("insert into [sys_logs] (time, ip, operation) values (getdate(), '127.0.0.78', 'Inj')");
        Assert.Equal("发现 1 个近一个月内恶意攻击超过 20 次的新IP", (p = p.Post("CheckInj")).TextOf("pn_msg"));
        Assert.Equal("127.0.0.77|21|1", site.Db("select ip||'|'||injtimes||'|'||isbad from sys_badips"));
        // Select toggles isbad, from 1 to 0 and then back to 1.
        p = p.PostBack("gv1", "Select$0");
        Assert.Equal(0L, site.Db("select isbad from sys_badips"));
        p = p.PostBack("gv1", "Select$0");
        Assert.Equal(1L, site.Db("select isbad from sys_badips"));
        Assert.Equal("删除IP 127.0.0.77 成功", (p = p.PostBack("gv1", "Delete$0")).TextOf("pn_msg"));
        // After deletion the same IP is found again from its logs.
        Assert.Equal("发现 1 个近一个月内恶意攻击超过 20 次的新IP", (p = p.Post("CheckInj")).TextOf("pn_msg"));
        Assert.Equal("清空黑名单成功", p.Post("DeleteAll").TextOf("pn_msg"));
        Assert.Equal(0L, site.Db("select count(*) from sys_badips"));
    }

    [Fact]
    public void A_role_is_given_to_and_taken_from_the_ticked_rows_and_its_menu_follows()
    {
        var p = Open("opt_xt_gngl.aspx", out var b);
        foreach (var title in new[] { "right7a", "right7b" })
            p = p.Post("add", Form("pn_lm=1")).Post("clk_save", Form($"lmfid=1&lmtitle={title}&lmtaxis=95&lmlink=opt_qx7.aspx")).Post("Back");
        p = b.Get("opt_xt_qxgl.aspx?key=" + p.Key);
        // The name of the checkbox in a title's grid row.
        string Box(string title) => Regex.Match(Row(p, title).html, "name=\"(.*?)\"").Groups[1].Value;
        Dictionary<string, string> Tick(string role, string action) => Form($"pn_roles={role}&sel_ex={action}&{Box("right7a")}=on&{Box("right7b")}=on");
        // Ticked rows with no role chosen are refused.
        Assert.Equal("请选择用户角色", p.Post("sel_submit", Tick("", "add")).TextOf("msg_panel"));
        const string roles = "select group_concat(roles, '|') from sys_sorts where title like 'right7_'";
        Assert.Equal("已经批量操作 2 条记录", p.Post("sel_submit", Tick("stu", "add")).TextOf("msg_panel"));
        Assert.Equal(", stu|, stu", site.Db(roles));
        site.LogIn(SiteFixture.Student, SiteFixture.StudentPassword, out var my);
        // The student, logged in afresh, now sees the new row in his menu.
        Assert.Contains("right7b", my.TextOf("nav"));
        Assert.Equal("已经批量操作 2 条记录", p.Post("sel_submit", Tick("stu", "move")).TextOf("msg_panel"));
        // move takes the role away, leaving both roles empty and the joined value a single bar.
        Assert.Equal("|", site.Db(roles));
    }

    [Fact]
    public void A_user_is_found_edited_and_deleted_and_a_login_name_of_another_user_is_refused()
    {
        var roles = Form("add_roles=teacher&add_dw=01");
        // Imports user7 (password old7, name name7) as a teacher in unit 01.
        var p = Open("opt_xt_yhtj.aspx", out var b).Post("upload", new(roles) { ["add_users"] = "user7,old7,name7" }).Post("addusers", roles);
        var search = Form("list_userkind=sir&list_role=teacher&yx=01&sc_bh=user7&sc_xm=name7");
        p = b.Get("opt_xt_yhgl.aspx?key=" + p.Key).Post("sc_submit", search);
        Assert.Equal("1", p.TextOf("recordcount"));
        p = p.PostBack("gv1", "Edit$0", search);
        // The new login name is the staff account's, which is taken, so the first save is refused.
        var edit = Form($"e_usname={SiteFixture.Staff}&e_newpsw=new7&e_email=u7@school.edu.cn&e_ssdw=02&e_role=admin&e_yhbh=B7");
        Assert.Equal("修改信息失败，该登录名已被他人占用，请重新设定", p.Post("clk_save", edit).TextOf("msg_reg"));
        const string user = "select username||'|'||email||'|'||yx||'|'||subyx||'|'||roles||'|'||bh from sys_users where xm='name7'";
        Assert.Equal("修改信息成功", p.Post("clk_save", new(edit) { ["e_usname"] = "user7b" }).TextOf("msg_reg"));
        // Choosing unit 02 sets both yx and subyx.
        Assert.Equal("user7b|u7@school.edu.cn|02|02|admin|B7", site.Db(user));
        // The edited account logs in with the new password and name but is shown the check result
        // for incomplete info.
        Assert.Contains("用户信息校验结果", Login("user7b", "new7"));
        p = p.Post("Back").Post("sc_submit", new(search) { ["list_role"] = "admin", ["yx"] = "02", ["sc_bh"] = "B7" });
        Assert.Equal("删除指定用户成功", p.PostBack("gv1", "Delete$0").TextOf("msg_panel"));
        // No row is left, so Db gives null.
        Assert.Null(site.Db(user));
    }

    [Fact]
    public void Accounts_are_added_from_pasted_lines_or_an_excel_file_leaving_out_login_names_that_exist()
    {
        var roles = Form("add_roles=stu&add_dw=02");
        // A full line, an existing login and a line with only a login name.
        var p = Open("opt_xt_yhtj.aspx", out var b).Post("upload", new(roles) { ["add_users"] = "add7a,pw7,name7a,男\n2026001,x,y\nadd7b" });
        Assert.EndsWith("以下用户已存在，数据被忽略： 2026001,", p.TextOf("sysmsg"));
        // rc2 counts the two lines that will be added.
        Assert.Equal("2", p.TextOf("rc2"));
        Assert.Equal("新增 2 个账号", p.Post("addusers", roles).TextOf("sysmsg"));
        // The spreadsheet has a header row, a new user and add7a, which now exists.
        p = b.Get(p.Url.PathAndQuery).Post("upload", roles, new() { ["e_file"] = ("u.xlsx", SiteFixture.Xlsx("login,password,name,sex;add7c,pw7c,name7c,M;add7a")) });
        Assert.EndsWith("以下用户已存在，数据被忽略： add7a,", p.TextOf("sysmsg"));
        Assert.Equal("新增 1 个账号", p.Post("addusers", roles).TextOf("sysmsg"));
        Assert.Equal("stu|stu|02|name7a|男", site.Db("select userkind||'|'||roles||'|'||yx||'|'||xm||'|'||xb from sys_users where username='add7a'"));
        // add7b, imported without a password, logs in with 123456.
        foreach (var (user, password) in new[] { ("add7a", "pw7"), ("add7b", "123456") })
            Assert.Contains("用户信息校验结果", Login(user, password));
    }
}
