/*
 * Master layout for content pages. It fills header text from Config, and it shows either the login
 * button or the logout and my-info controls, depending on whether a session user name is set. It
 * also picks a layout from the current file name. The home, content and password pages get the
 * plain default panel. Every other page gets the side panels, a title and navigation from
 * Com_Navigation, and a role and session-key check that redirects to login.aspx on failure.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class MasterPage : System.Web.UI.MasterPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        msg_sysinf.Text = Config.Sysname + " (" + Config.Sysvers + ") ";
        msg_unitinf.Text = Config.Unitinf;
        this.Page.Title = Config.Sysname + " 母版页";

        if (!string.IsNullOrEmpty(MySession.UserName))
        {
            myinf.Visible = true;
            myinf.Text = "我的信息 [ " + MySession.UserRoleName() + " " + MySession.UserName + " " + MySession.UserXm() + " ]";
            login.Visible = false;
            logout.Visible = true;
        }
        else
        {
            myinf.Visible = false;
            login.Visible = true;
            logout.Visible = false;
        }

        Pageinf pif = new Pageinf();
        if (pif.FileName == "default.aspx" || pif.FileName == "showcontent.aspx" || pif.FileName == "setpass.aspx")
        {
            defaultdiv.Visible = true;
            leftdiv.Visible = false;
            rightdiv.Visible = false;
            this.Page.Title = Config.Sysname + " 首页";
            right_h.InnerText = "";
        }
        else
        {
            defaultdiv.Visible = false;
            leftdiv.Visible = true;
            rightdiv.Visible = true;
            // The navigation entry for the current file supplies the page title, the breadcrumb or
            // menu HTML from its parent and own IDs, and the roles allowed to view it.
            OneNav ns = Com_Navigation.GetNav(pif.FileName);
            this.Page.Title = Config.Sysname + " " + ns.title;
            right_h.InnerText = ns.title;
            nav.InnerHtml = Com_Navigation.GetNavString(ns.fid, ns.id);
            // Access is refused if either the role check or the session key check fails; the
            // content placeholders are hidden before the redirect.
            if (!Com_Navigation.CheckPower(ns.roles) || !MySession.CheckKey())
            {
                cph_r_expand.Visible = false;
                cph_right.Visible = false;
                Response.Redirect("login.aspx");
                SysErrMsg.Text = "您当前的账号类型 [ " + MySession.UserRoleName() + " ]，无权访问该页面，请登录并检查您的权限";
            }
        }
    }
    protected void myinf_Click(object sender, EventArgs e)
    {
        // The session key travels in the query string, the same way login.aspx sends users to this
        // page.
        Response.Redirect("opt_xx_myinfor.aspx?key=" + MySession.Key);
    }
    protected void login_Click(object sender, EventArgs e)
    {
        Response.Redirect("login.aspx");
    }
    protected void logout_Click(object sender, EventArgs e)
    {
        // The session is ended before returning to the home page, so the next load shows the login
        // button.
        MySession.Abandon();
        Response.Redirect("default.aspx");
    }
}
