/*
 * Login, logout, the home page, notices and the master page's rights check, each seen from a fresh
 * browser or a new login through the shared fixture. Logins are counted in sys_logs, access keys
 * are taken from landing-page URLs, and navigation and messages are read with `TextOf`. A page
 * visited without the right or with a bad key ends on login.aspx, which sends a logged-in user on
 * to his own page.
 */
using Xunit;

namespace Site.Tests;

/// <summary>Login, logout, the home page, notices and the rights check of the master page.</summary>
[Collection("site")]
public class SignInTests(SiteFixture site)
{
    [Fact]
    public void Login_lands_on_my_info_with_a_key_and_the_master_shows_the_user()
    {
        // Each successful login is expected to add one 'Log' row to sys_logs.
        long Logins() => Convert.ToInt64(site.Db("select count(*) from sys_logs where operation='Log'"));
        var before = Logins();
        site.LogIn(SiteFixture.Student, SiteFixture.StudentPassword, out var page);
        Assert.EndsWith("/opt_xx_myinfor.aspx", page.Url.AbsolutePath);
        Assert.NotEqual("", page.Key);
        Assert.Contains("我的信息 [ 学生 2026001 张三 ]", page.Text);
        // The student's menu shows booking but not system administration.
        Assert.Contains("资源预约", page.TextOf("nav"));
        Assert.DoesNotContain("系统管理", page.TextOf("nav"));
        Assert.Equal(before + 1, Logins());
    }

    [Fact]
    public void A_wrong_password_or_an_unknown_account_shows_the_reason()
    {
        site.LogIn(SiteFixture.Student, "wrong", out var page);
        Assert.Contains("密码错误", page.TextOf("msg_logon"));
        site.LogIn("nobody", "x", out page);
        Assert.Contains("账号不存在", page.TextOf("msg_logon"));
    }

    [Fact]
    public void A_user_with_incomplete_info_is_told_so()
    {
        var staff = site.LogIn(SiteFixture.Staff, SiteFixture.StaffPassword, out var my);
        // The third field, the name, is left empty, so the checking shown at login must report
        // that name.
        staff.Get("opt_xt_yhtj.aspx?key=" + my.Key).Post("upload", new() { ["add_users"] = "noinfo,123456,,男" }).Post("addusers");
        site.LogIn("noinfo", "123456", out var page);
        Assert.Contains("用户信息校验结果", page.Html);
        Assert.Contains("姓名为空", page.Html);
    }

    [Fact]
    public void Logout_ends_the_session()
    {
        var b = site.LogIn(SiteFixture.Student, SiteFixture.StudentPassword, out var page);
        var home = page.PostBack("logout");
        Assert.EndsWith("/default.aspx", home.Url.AbsolutePath);
        Assert.Contains("登录", home.TextOf("login"));
        // After logout, the old key no longer opens the page and the browser ends on login.
        Assert.EndsWith("/login.aspx", b.Get("opt_xx_myinfor.aspx?key=" + page.Key).Url.AbsolutePath);
    }

    [Fact]
    public void The_home_page_and_showcontent_list_the_notices()
    {
        var b = site.NewBrowser();
        Assert.Contains("资源预约系统开放使用", b.Get("default.aspx").TextOf("post"));
        Assert.Contains("资源预约系统开放使用", b.Get("showcontent.aspx?fid=01").TextOf("right_show_list"));
        var pid = site.Db("select id from posts where title='资源预约系统开放使用'");
        Assert.Contains("本学期起", b.Get("showcontent.aspx?pid=" + pid).TextOf("right_show_contents"));
        // A pid that is not a number gives a parameter error and no article.
        Assert.Contains("访问参数有误", b.Get("showcontent.aspx?pid=x").TextOf("right_show_contents"));
    }

    [Fact]
    public void A_page_without_the_right_or_with_a_wrong_key_goes_to_login()
    {
        // Without a session, the wrong key leads to login.
        Assert.EndsWith("/login.aspx", site.NewBrowser().Get("opt_xt_yhgl.aspx?key=x").Url.AbsolutePath);
        var b = site.LogIn(SiteFixture.Student, SiteFixture.StudentPassword, out var page);
        // login.aspx sends a logged-in user on to his own page
        Assert.EndsWith("/opt_xx_myinfor.aspx", b.Get("opt_xt_yhgl.aspx?key=" + page.Key).Url.AbsolutePath);
        // A logged-in user with a wrong key ends on his own page.
        Assert.EndsWith("/opt_xx_myinfor.aspx", b.Get("zhwh.aspx?key=wrong").Url.AbsolutePath);
        Assert.Contains("账号维护", b.Get("zhwh.aspx?key=" + page.Key).TextOf("right_h"));
    }
}
