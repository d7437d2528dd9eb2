/*
 * Tests for password recovery, account upkeep and personal pages, driven through browser sessions
 * that the "site" collection fixture hands out, so every test shares one database and one running
 * site. Most tests first create a fresh student through Student, which adds the account as staff,
 * logs in as the student and saves his identity and contact details. Each test then posts forms
 * and checks both the message shown on the page and the stored rows read back with site.Db.
 * Account names differ per test (sp1, zh1, my1, and so on) because the shared database keeps rows
 * between tests. The recovery, card binding and image tests use the seeded account 2026001
 * instead.
 */
using Xunit;

namespace Site.Tests;

/// <summary>Password reset, account upkeep, personal pages.</summary>
[Collection("site")]
public class AccountTests(SiteFixture site)
{
    /// <summary>Staff adds a student (unit 01, password pw1), who saves his identity and contact info.</summary>
    Browser Student(string name, out string key)
    {
        var staff = site.LogIn("admin", "admin123", out var my);
        // The upload line reads login, password, an empty name and the sex, and addusers then
        // creates the account in unit 01.
        staff.Get("opt_xt_yhtj.aspx?key=" + my.Key).Post("upload", new() { ["add_users"] = name + ",pw1,,男" }).Post("addusers", new() { ["add_dw"] = "01" });
        var b = site.LogIn(name, "pw1", out _);
        // The key that the student's later pages need is read from login.aspx as fetched in the
        // student's own browser.
        key = (b.Get("login.aspx")).Key;
        Assert.Equal("身份信息已经成功保存 联系信息已经成功保存", b.Get("opt_xx_jbxx.aspx?key=" + key).Post("usinf_submit", new()
            { ["xm"] = "学" + name, ["mz"] = "汉族", ["sfzh"] = "ID" + name, ["yddh"] = "137", ["email"] = name + "@x.cn" }).TextOf("e_message"));
        return b;
    }

    /// <summary>
    /// A nine-byte file of zero bytes in the picupload field; the file name alone decides the
    /// extension that the page checks.
    /// </summary>
    static Dictionary<string, (string, byte[])> Photo(string file) => new() { ["picupload"] = (file, new byte[9]) };

    /// <summary>
    /// The first step of setpass.aspx: posts the login number, name and ID number to Getpass and
    /// returns the answer page, which is either read for msg_getback or used to go on to Setpass.
    /// </summary>
    static Page Verify(Browser b, string bh, string xm, string sfzh) =>
        b.Get("setpass.aspx").Post("Getpass", new() { ["gb_bh"] = bh, ["gb_xm"] = xm, ["gb_sfzh"] = sfzh });

    [Fact]
    public void A_student_proves_who_he_is_and_sets_a_new_password()
    {
        Student("sp1", out _);
        // The stored ID is IDsp1 and the check passes with idSP1, so the ID comparison ignores
        // case.
        var p = Verify(site.NewBrowser(), "sp1", "学sp1", "idSP1");
        // mailsite shows the stored mail from the @ onward, so the user has to type only the part
        // before it as mailname.
        Assert.StartsWith("@x.cn", p.TextOf("mailsite"));
        p = p.Post("Setpass", new() { ["newpass"] = "new9", ["newpass2"] = "new9", ["mailname"] = "sp1" });
        Assert.Contains("重设密码成功", p.TextOf("msg_setpass"));
        site.LogIn("sp1", "new9", out p);
        Assert.EndsWith("/opt_xx_myinfor.aspx", p.Url.AbsolutePath);
    }

    [Fact]
    public void Setpass_refuses_wrong_details_unknown_number_wrong_mail_and_too_many_errors()
    {
        // Uses the seeded account 2026001 (张三) with this ID number.
        var (b, id) = (site.NewBrowser(), "11010120080101001x");
        Assert.Equal("验证失败，请输入正确的信息", Verify(b, "2026001", "李四", id).TextOf("msg_getback"));
        Assert.Equal("找不到指定用户", Verify(b, "nobody", "张三", "1").TextOf("msg_getback"));
        // The ID in upper case still verifies, but the mail name lisi differs from the stored one,
        // so Setpass is refused.
        var p = Verify(b, "2026001", "张三", id.ToUpper()).Post("Setpass", new() { ["newpass"] = "x", ["newpass2"] = "x", ["mailname"] = "lisi" });
        Assert.Contains("安全邮箱与预存的不一致", p.TextOf("msg_setpass"));
        // Two more failures bring the count in this browser to five (wrong name, unknown user,
        // wrong mail and these two), after which even correct details are refused on both steps.
        for (var i = 3; i < 5; i++) Verify(b, "nobody", "x", "x");
        Assert.Contains("因出错超过5次", Verify(b, "2026001", "张三", id).TextOf("msg_getback"));
        Assert.Contains("因出错超过5次", p.Post("Setpass", new() { ["newpass"] = "x", ["newpass2"] = "x", ["mailname"] = "zhangsan" }).TextOf("msg_setpass"));
        // The stored hash is still the seeded one, so none of the refused attempts changed the
        // password.
        Assert.Equal("e14fcd72fc01736928c70c08a0328de5", site.Db("select password from sys_users where username='2026001'"));
    }

    [Fact]
    public void Zhwh_changes_password_and_mail_given_the_old_password()
    {
        var b = Student("zh1", out var key);
        // One post with the right old password changes both the password and the mail.
        var p = b.Get("zhwh.aspx?key=" + key).Post("usinf_submit", new() { ["psw_old"] = "pw1", ["psw_new"] = "pw2", ["psw_new2"] = "pw2", ["email"] = "zh1@y.cn" });
        Assert.Contains("修改信息成功", p.TextOf("msg_Edit"));
        Assert.Equal("zh1@y.cn", site.Db("select email from sys_users where username='zh1'"));
        site.LogIn("zh1", "pw2", out p);
        Assert.EndsWith("/opt_xx_myinfor.aspx", p.Url.AbsolutePath);
    }

    [Fact]
    public void Zhwh_refuses_a_wrong_old_password_or_an_empty_mail()
    {
        var b = Student("zh2", out var key);
        var hash = site.Db("select password from sys_users where username='zh2'");
        var p = b.Get("zhwh.aspx?key=" + key).Post("usinf_submit", new() { ["psw_old"] = "bad", ["psw_new"] = "pw2", ["psw_new2"] = "pw2", ["email"] = "zh2@y.cn" });
        Assert.Equal("旧密码不正确，不允许修改任何信息", p.TextOf("msg_Edit"));
        // An empty mail is refused even with the right old password.
        Assert.Equal("旧密码、安全邮箱不能为空", p.Post("usinf_submit", new() { ["psw_old"] = "pw1", ["email"] = "" }).TextOf("msg_Edit"));
        // Neither refused post changed anything: the hash read before the posts and the mail set
        // by Student are both still stored.
        Assert.Equal(hash + ",zh2@x.cn", site.Db("select password||','||email from sys_users where username='zh2'"));
    }

    [Fact]
    public void My_info_shows_the_user_notices_and_bookings_and_cancels_one()
    {
        var b = Student("my1", out var key);
        var zid = site.Db("select id from zy_list where bh='JS-101'");
        var date = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd");
        // Picks the first of the three slots (col1 to col3) of room JS-101 two days ahead that is
        // still free, so bookings made by other tests in the shared database do not get in the
        // way.
        var n = Enumerable.Range(1, 3).First(i => (long)site.Db($"select count(*) from zy_lock where zyid={zid} and zytime='{date}' and col{i}=1") == 0);
        var y = b.Get($"opt_xx_zyyy.aspx?zid={zid}&date={date}&key={key}");
        // Checkbox ids count from zero, so slot n is e_yycols$(n-1); posting the box's own value
        // ticks it.
        Assert.Contains("成功保存信息", y.Post("e_submit", new() { [$"e_yycols${n - 1}"] = y.ValueOf($"e_yycols${n - 1}") }).TextOf("e_msg"));
        var p = b.Get("opt_xx_myinfor.aspx?key=" + key);
        foreach (var s in new[] { "用户：my1", "姓名：学my1", "电话：137", "邮箱：my1@x.cn", "单位：信息工程学院" }) Assert.Contains(s, p.Text);
        Assert.Contains("资源预约系统开放使用", p.TextOf("post"));
        // The new user has exactly one booking, the one just made.
        Assert.Equal("1", p.TextOf("recordcount"));
        Assert.Matches("多媒体教室101\\s*</td><td>" + new[] { "第一节", "第二节", "第三节" }[n - 1] + "</td>", p.Html);
        Assert.Equal("0", p.PostBack("gv1", "Delete$0").TextOf("recordcount"));
        // Deleting row 0 must both clear the slot's lock column and remove the user's orders, so
        // their sum is 0.
        Assert.Equal(0L, site.Db($"select col{n} + (select count(*) from zy_orders where username='my1') from zy_lock where zyid={zid} and zytime='{date}'"));
    }

    [Fact]
    public void Basic_info_is_saved_and_an_empty_required_field_refused()
    {
        var b = Student("jj1", out var key);
        var p = b.Get("xx_jjxx.aspx?key=" + key).Post("usinf_submit", new() { ["xm"] = "新名", ["xb"] = "女", ["mz"] = "回族", ["email"] = "jj@z.cn", ["yddh"] = "13811112222" });
        Assert.Equal("成功保存信息", p.TextOf("e_message"));
        // The second post empties only the name and changes the phone; it is refused, and the
        // check below shows the earlier phone was kept.
        p = p.Post("usinf_submit", new() { ["xm"] = "", ["yddh"] = "13899998888" });
        Assert.Equal("姓名、民族、移动电话、电子邮箱等信息极为重要，不能为空", p.TextOf("e_message"));
        Assert.Equal("新名,女,回族,jj@z.cn,13811112222", site.Db("select xm||','||xb||','||mz||','||email||','||yddh from sys_users where username='jj1'"));
    }

    [Fact]
    public void Personal_info_and_photo_are_saved_and_shown_again_and_in_the_summary()
    {
        var b = Student("jb1", out var key);
        var p = b.Get("opt_xx_jbxx.aspx?key=" + key).Post("usinf_submit", new() { ["jg"] = "上海", ["zzmm"] = "中共党员", ["xq"] = "东校区", ["qq"] = "5566" }, Photo("me.jpg"));
        // The saved photo's file name is read back from users_stu to build the expected link.
        var pic = (string)site.Db("select pic from users_stu where bh='jb1'");
        Assert.Contains("照片已经成功上传 <a href='upfiles/u7k2q9/photo/" + pic + "'", p.Html);
        // The served photo must be the nine zero bytes that were uploaded.
        Assert.Equal(new string('\0', 9), b.Get("upfiles/u7k2q9/photo/" + pic).Html);
        p = b.Get("opt_xx_jbxx.aspx?key=" + key);
        var f = p.Fields();
        // p.Name maps a control id to its posted field name, so the reloaded form shows both the
        // new values and the ID saved by Student.
        Assert.Equal("上海,IDjb1,5566,中共党员,东校区", string.Join(",", f[p.Name("jg")], f[p.Name("sfzh")], f[p.Name("qq")], f[p.Name("zzmm")], f[p.Name("xq")]));
        var h = b.Get("opt_xx_xxhz.aspx?key=" + key);
        Assert.Contains("src=\"upfiles/u7k2q9/photo/" + pic + "\"", h.Html);
        Assert.Equal("上海 中共党员", h.TextOf("inf_jg") + " " + h.TextOf("inf_zzmm"));
        Assert.Equal("头像文件只支持.jpg格式", p.Post("usinf_submit", new() { ["jg"] = "广州" }, Photo("me.png")).TextOf("picmsg"));
        // The refused png post saved neither the new birthplace nor a new photo.
        Assert.Equal("上海," + pic, site.Db("select jg||','||pic from users_stu where bh='jb1'"));
        // Removes the uploaded photo so the test leaves no file in the site's upload folder.
        File.Delete(Path.Combine(site.Root, "src/upfiles/u7k2q9/photo", pic));
    }

    [Fact]
    public void Summary_shows_another_user_only_to_staff_and_a_blank_photo_if_none()
    {
        var b = Student("hz1", out var key);
        var staff = site.LogIn("admin", "admin123", out var my);
        var h = staff.Get($"opt_xx_xxhz.aspx?uid={site.Db("select id from sys_users where username='hz1'")}&key={my.Key}");
        Assert.Equal("学hz1", h.TextOf("inf_xm"));
        // A user who has no photo is shown the default images/user.jpg.
        Assert.Contains("src=\"images/user.jpg\"", h.Html);
        // A student who asks for uid=1 still sees his own summary, so only staff can view another
        // user.
        Assert.Equal("学hz1", b.Get($"opt_xx_xxhz.aspx?uid=1&key={key}").TextOf("inf_xm"));
    }

    [Fact]
    public void Card_binding_shows_the_card_cut_to_16_or_asks_for_it()
    {
        var b = site.LogIn("2026001", "123456", out var my);
        // The card number has 19 digits; the page shows only the first 16.
        var p = b.Get("opt_xx_cardbind.aspx?cardno=1234567890123456789&key=" + my.Key);
        Assert.Equal("1234567890123456 2026001 卡片绑定成功，下次您可以直接刷卡登录", string.Join(" ", p.TextOf("e_cardno"), p.TextOf("e_username"), p.TextOf("e_msg")));
        Assert.Equal("请在一体机刷卡标志处读取卡片信息", b.Get("opt_xx_cardbind.aspx?key=" + my.Key).TextOf("e_msg"));
    }

    [Fact]
    public void ShowImages_opens()
    {
        var b = site.LogIn("2026001", "123456", out var my);
        Assert.Contains("图片展示", b.Get("ShowImages.aspx?key=" + my.Key).Text);
    }
}
