/*
 * A two-step password reset. Getpass_Click matches the student number, name and ID-card number. On
 * success it reveals the reset panel, stores the user id in Session["tmpuid"] and puts a fresh
 * session key in the hidden field. Setpass_Click accepts a new password only when the hidden key
 * matches the session key and the typed email prefix matches the stored email, or when the stored
 * email is not valid. Both steps share the session error counter and refuse to proceed once it
 * reaches Config.MaxErrTimes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// 查找/重置密码
/// </summary>
public partial class SetPass : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        this.Page.Title = Config.SiteName + " 密码重设";

    }
    protected void Getpass_Click(object sender, EventArgs e)
    {
        SystemLogs log = new SystemLogs();
        int imax = Config.MaxErrTimes;
        if (MySession.ErrTimes >= imax)
        {
            MySession.ErrAdd();
            msg_getback.Text = "因出错超过" + imax + "次，您的机器已被禁用，重启后将自动解禁";
            if (MySession.ErrTimes == imax)
                log.Save("Err", "[SetPass]" + gb_bh.Text + " 出错次数超过限制");
            return;
        }
        string sql;
        // The column order fixes the indexes used below: 1 is the name, 3 the ID-card number, 4
        // the username and 5 the email.
        sql = "select s.id, s.xm, s.bh, s.sfzh, u.username, u.email"
            + " from [users_stu] s,[sys_users] u "
            + " where s.id=u.id and s.bh='" + gb_bh.Text.Replace("'", "''") + "'";

        SqlDatacns dc = new SqlDatacns();
        object[] ov = dc.DBtopline(sql);
        if (ov.Length > 0)
        {
            // A record with a blank name or ID-card number counts as an error, so blank input can
            // never match it.
            if (string.IsNullOrEmpty(ov[1].ToString()) || string.IsNullOrEmpty(ov[3].ToString()))
            {
                MySession.ErrAdd();
                msg_getback.Text = "系统中姓名或者身份证号为空，请联系辅导员或者学生处修改";
                log.Save("Err", "[SetPass]" + gb_bh.Text + " 系统中姓名或者身份证号为空");
                return;
            }
            // The name must match exactly, while the ID-card number is compared ignoring case.
            if (gb_xm.Text == ov[1].ToString() && gb_sfzh.Text.ToLower() == ov[3].ToString().ToLower())
            {
                right_getback.Visible = false;
                right_setpass.Visible = true;
                string mail = ov[5].ToString();
                MyFuncs mf = new MyFuncs();
                if (mf.StrIsEmail(mail))
                {
                    // Only the part from @ onward is shown, and the user must type the part before
                    // it, which Setpass_Click checks.
                    mailsite.Text = mail.Substring(mail.IndexOf('@')) + " (请输入@前面部分)";
                    mailsite.CssClass = "";
                }
                else
                {
                    // The prefix box is hidden here, and Setpass_Click then accepts the reset
                    // through its StrIsEmail branch.
                    mailname.Visible = false;
                    mailsite.Text = "预留邮箱为空或者格式有误，可直接重设密码，但请于登录后修改完善";
                    mailsite.CssClass = "msgstr";
                }
                username.Text = ov[4].ToString();
                //生成验证码写入隐藏域
                MySession.SetKey();
                key.Value = MySession.Key;
                // The id is held in the session, so step two does not take the user id from the
                // page.
                Session["tmpuid"] = ov[0];
            }
            else
            {
                MySession.ErrAdd();
                msg_getback.Text = "验证失败，请输入正确的信息";
                log.Save("Err", "[SetPass]" + gb_bh.Text + " 身份验证不正确");
            }
        }
        else
        {
            MySession.ErrAdd();
            msg_getback.Text = "找不到指定用户";
            log.Save("Err", "[SetPass]" + gb_bh.Text + " 找不到指定用户");
        }
    }
    protected void Setpass_Click(object sender, EventArgs e)
    {
        // A password mismatch is reported without counting as an error.
        if (newpass.Text != newpass2.Text)
        {
            msg_setpass.Text = "密码不匹配，请重新输入";
            return;
        }
        SystemLogs log = new SystemLogs();
        int imax = Config.MaxErrTimes;
        if (MySession.ErrTimes >= imax)
        {
            MySession.ErrAdd();
            msg_setpass.Text = "因出错超过" + imax + "次，您的机器已被禁用，重启后将自动解禁";
            return;
        }
        // Step two requires the key issued by Getpass_Click and a stored user id. Anything else
        // counts as an error.
        if (MySession.Key == key.Value && Session["tmpuid"] != null)
        {
            try
            {
                int userid = (int)Session["tmpuid"];
                Userinf user = new Userinf();
                user.GetinfByID(userid);
                MyFuncs mf = new MyFuncs();
                if (user.email.StartsWith(mailname.Text.Trim() + "@")
                    || !mf.StrIsEmail(user.email))
                {
                    user.password = user.MD5Encrypt(newpass.Text);
                    user.Update();
                    // The error counter is cleared after a successful reset.
                    MySession.ErrClear();
                    msg_setpass.Text = "重设密码成功，请返回登录";
                    log.Save("Edit", userid.ToString(), "[SetPass]" + username.Text + " 重设密码成功");
                }
                else
                {
                    MySession.ErrAdd();
                    msg_setpass.Text = "安全邮箱与预存的不一致，请确认信息";
                    log.Save("Err", userid.ToString(), "[SetPass]" + username.Text + " 预留邮箱不一致");
                }
            }
            catch
            {
                // Failures in the cast, the lookup or the update show a retry message without
                // counting as an error.
                msg_setpass.Text = "重设密码失败，请重试";
            }
        }
        else
        {
            MySession.ErrAdd();
            msg_setpass.Text = "非法访问";
            log.Save("Err", "[SetPass]" + username.Text + " 验证码出错");
        }
    }
}
