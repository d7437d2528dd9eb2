/*
 * Login page. On every load it resets the header and messages, and a user already named in session
 * is redirected straight to opt_xx_myinfor.aspx with the session key. The logon button checks the
 * trimmed credentials through Userinf.CheckAuth. A failure shows the returned reason. A success
 * that leaves text in MySession.InfErr shows an alert and a script that returns to default.aspx;
 * any other success redirects with the key.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class login : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        msg_sysinf.Text = Config.Sysname + " (" + Config.Sysvers + ") ";
        msg_unitinf.Text = Config.Unitinf;
        this.Page.Title = Config.Sysname  + " 登录页";
        msg_logon.Text = "";
        // Runs on every request, including postbacks, so a logged-in session never stays on this
        // page.
        SetButtonText(!string.IsNullOrEmpty(MySession.UserName));

    }

    private void SetButtonText(bool loged)
    {
        if (loged)
        {
            logon.Text = "进入系统";
            msg_logon.Text = "您已成功登录：" + MySession.UserRoleName() + " " + MySession.UserName;
            Response.Redirect("opt_xx_myinfor.aspx?key=" + MySession .Key );
        }
        else
        {
            logon.Text = "登录";
            msg_logon.Text = "请使用系统账号、密码登录";
        }
    }

    protected void logon_Click(object sender, EventArgs e)
    {
        if (logon.Text == "进入系统")
        {
            msg_logon.Text = "进入系统";
            return;
        }

        string Reason = string.Empty;
        Userinf us = new Userinf();

        // Reason is filled by reference and is shown only when the check fails.
        if (us.CheckAuth(log_username.Text.Trim(), log_password.Text.Trim(), ref Reason))
        {
            string s = MySession.InfErr;
            if (!string.IsNullOrEmpty(s))
            {
                MyFuncs fun = new MyFuncs();
                // The doubled backslashes put a literal \n into the generated script text, where
                // it acts as a line break in the alert.
                msg_logon.Text = fun.Alert("用户信息校验结果：\\n" + s + "\\n" + "必须完善相关信息后才能正常使用系统功能" +"\\n"+ "请在[我的应用/个人信息]相关模块中完善后重新登录系统");
                // The script is appended after the alert so the browser shows the message first
                // and then navigates to the home page.
                msg_logon.Text += "<script language=\"javascript\" type=\"text/javascript\">window.location.href=\"default.aspx\";</script>";
                return;
            }

            SetButtonText(true);

            Response.Redirect("opt_xx_myinfor.aspx?key=" + MySession.Key);
        }
        else
        {
            msg_logon.Text = Reason;
        }
    }

    protected void logon2_Click(object sender, EventArgs e)
    {
        Response.Redirect("setpass.aspx");
    }
}
