/*
 * Lets the signed-in user change their password and security email after confirming the old
 * password. Both handlers load the user through GetinfBySession. The save compares MD5Encrypt of
 * the entered old password with the stored value before changing anything, and logs each outcome
 * with the user's id.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// 账号维护
/// </summary>
public partial class opt_zhwh : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Page_Load performs no session key check. That check happens only in clk_save_Click.
        msg_Edit.Text = "";
        if (!IsPostBack)
        {
            Userinf user = new Userinf();
            user.GetinfBySession();
            userinf.Text = user.username + " " + user.GetRoleName();
            email.Text = user.email;
        }
    }
    protected void clk_save_Click(object sender, EventArgs e)
    {
        if (!MySession.CheckKey())
            return;
        // The old password and the email are required. The new password may be left blank.
        if (psw_old.Text == "" || email.Text == "")
        {
            msg_Edit.Text = "旧密码、安全邮箱不能为空";
            return;
        }
        SystemLogs log = new SystemLogs();
        Userinf user = new Userinf();
        user.GetinfBySession();
        if (user.MD5Encrypt(psw_old.Text) == user.password)
        {
            // A blank new password keeps the existing one, so the form can update the email alone.
            if (psw_new.Text != "")
                user.password = user.MD5Encrypt(psw_new.Text);
            user.email = email.Text;
            // The result of Update decides both the message and the log type.
            if (user.Update())
            {
                msg_Edit.Text = "修改信息成功，请牢记您的账号密码";
                log.Save("Edit", user.userid.ToString(), "[zhwh]" + user.username + " 账号维护成功");
            }
            else
            {
                msg_Edit.Text = "修改信息失败，请重试";
                log.Save("Err", user.userid.ToString(), "[zhwh]" + user.username + " 账号维护写入操作失败");
            }
        }
        else
        {
            msg_Edit.Text = "旧密码不正确，不允许修改任何信息";
            // A wrong old password changes nothing and is logged as an error.
            log.Save("Err", user.userid.ToString(), "[zhwh]" + user.username + " 旧密码不正确，禁止修改");
        }
    }
}
