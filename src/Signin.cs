/*
 * Sign-in page opened with key and ip query values. On load it echoes the ip. When Com_CheckIP
 * accepts the ip and key pair, it shows the resource name and booked user name for that controller
 * IP. The sign button passes ip, key and the entered code to app_order.Sign and displays the
 * message it returns.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class Signin : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        msg_sysinf.Text = Config.Sysname + " (" + Config.Sysvers + ") ";
        msg_unitinf.Text = Config.Unitinf;
        this.Page.Title = Config.Sysname + " 签到页";

        string key=Request.QueryString["key"];
        string ip=Request.QueryString["ip"];
        e_macid.Text = ip;
        Com_CheckIP ch = new Com_CheckIP();
        if (ch.CheckIP(ip, key))
        {
            SqlDatacns cnn = new SqlDatacns();
            // A missing ip becomes an empty string, and quotes are doubled. Because of the left
            // join, a resource without an order still returns a row with a null user name.
            object[] res = cnn.DBtopline("select z.mc, o.username from [zy_list] z left join [zy_orders] o on z.id=o.zyid where z.kzqip='" + (ip == null ? "" : ip.Replace("'", "''")) + "'");
            // Fields are read only when the returned array is non-empty.
            if (res.Length > 0)
            {
                e_macname.Text = res[0].ToString();
                e_ordername.Text = res[1].ToString();
            }
        }

    }

    protected void logon_Click(object sender, EventArgs e)
    {
        string key = Request.QueryString["key"];
        string ip = Request.QueryString["ip"];

        app_order ao = new app_order();
        string msg = "";
        // msg is filled by reference with the outcome text shown below.
        ao.Sign(ip, key, e_signcode.Text, ref msg);
        msg_logon.Text = msg;
    }

    protected void gologin_Click(object sender, EventArgs e)
    {
        Response.Redirect("login.aspx");
    }
}
