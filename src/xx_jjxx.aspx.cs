/*
 * Lets the signed-in user view and edit their own basic profile in sys_users. Page_Load fills the
 * fields from Userinf_Com on the first load. clk_save_Click checks the required fields and then
 * writes all five fields in one update keyed by MySession.UserID, logging either outcome.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

/// <summary>
/// 基本信息
/// </summary>
public partial class opt_xx_jjxx : System.Web.UI.Page
{
    SystemLogs Syslog = new SystemLogs();
    ControlSetting ct = new ControlSetting();

    private bool check;
    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        if (!check)
            return;
        e_message.Text = "";
        if (!IsPostBack)
        {
            Userinf_Com user = new Userinf_Com(MySession.UserID);
            bh.Text = user.bh;
            xm.Text = user.xm;
            xb.SelectedValue = user.xb;
            ct.SetDropList(mz, "select code as id, name as code, name from code_mz order by id", user.mz);
            email.Text = user.email;
            yddh.Text = user.yddh;
        }
    }
    protected void clk_save_Click(object sender, EventArgs e)
    {
        if (!check)
            return;
        // Gender is not among the required fields; the other four must be non-empty.
        if (xm.Text == "" || mz.SelectedValue == "" || yddh.Text == "" || email.Text == "")
        {
            e_message.Text = "姓名、民族、移动电话、电子邮箱等信息极为重要，不能为空";
            return;
        }

        SqlDatacns dc = new SqlDatacns();
        // Each value has its single quotes doubled before being placed in the SQL literal.
        string sql = "update [sys_users] set xm='" + ct.GetValue(xm).Replace("'", "''")
            + "', xb='" + ct.GetValue(xb).Replace("'", "''")
            + "', mz='" + ct.GetValue(mz).Replace("'", "''")
            + "', email='" + ct.GetValue(email).Replace("'", "''")
            + "', yddh='" + ct.GetValue(yddh).Replace("'", "''")
            + "' where id='" + MySession.UserID + "'";
        // Success means at least one row changed. Zero rows, for example when no row has this id,
        // is logged as an error.
        if (dc.Exc(sql) > 0)
        {
            e_message.Text = "成功保存信息";
            Syslog.Save("Edit");
        }
        else
        {
            e_message.Text = "保存信息失败，请重试";
            Syslog.Save("Err");
        }
    }
}
