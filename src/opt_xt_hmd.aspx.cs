/*
 * Maintains the IP blacklist in [sys_badips]. The grid lists it with the newest entries first.
 * Selecting a row lowers that IP's isbad by one, and rows can be deleted one at a time or all at
 * once. CheckInj_Click adds unlisted IPs that have more than 20 'Inj' log records in the last
 * month.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class opt_xt_hmd : System.Web.UI.Page
{
    private bool check;
    private SqlDatacns dc = new SqlDatacns();
    
    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        if (false == check) return;
        ds1.ConnectionString = Config.Constr;
        ds1.SelectCommand = "select * from [sys_badips] order by addtime desc, injtimes desc";
        if (false == IsPostBack) {
            ControlSetting cs = new ControlSetting();
            cs.SetGridView(gv1);
            gv1.DataKeyNames = new string[] {"ip"};
        }
    }

    protected void gv1_DataBound(object sender, EventArgs e)
    {
        if (false == check) return;
        recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
    }

    protected void gv1_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (false == check) return;
        // Each selection lowers isbad by 1 for the selected IP, and the code sets no lower bound.
        dc.Exc("update [sys_badips] set isbad=isbad-1 where ip='" + gv1.SelectedDataKey[0] + "'");
        gv1.DataBind();
    }

    protected void CheckInj_Click(object sender, EventArgs e)
    {
        if (false == check) return;
        int injlimit = 20;
        DateTime adate = DateTime.Now;
        // Counts 'Inj' log records from the past month for IPs that are not yet blacklisted; an IP
        // with 21 records is added and one with 20 is not.
        string sql = "select ip,count(*) from [sys_logs] where (operation='Inj') and (ip not in (select ip from [sys_badips])) and [time]>'" + DateTime.Now.AddMonths(-1) + "' group by ip,operation having count(*)>'" + injlimit + "'";
        DataTable dtTemp = dc.dt(sql);

        // "where 1=2" returns no rows, but it loads the table schema, so dtNew gets the columns
        // and the builder can generate the insert.
        SqlDataAdapter da = new SqlDataAdapter("select id,ip,injtimes,addtime from [sys_badips] where 1=2", Config.Constr);
        SqlCommandBuilder mycb = new SqlCommandBuilder(da);
        DataTable dtNew = new DataTable("newdt");
        da.Fill(dtNew);
        foreach (DataRow row in dtTemp.Rows) {
            DataRow newrow = dtNew.NewRow();
            newrow["ip"] = row[0];
            newrow["injtimes"] = row[1];
            newrow["addtime"] = adate;
            dtNew.Rows.Add(newrow);
        }
        // Update inserts each added row and returns the number of rows inserted, which the message
        // reports.
        int result = da.Update(dtNew);
        pn_msg.Text = "发现 " + result + " 个近一个月内恶意攻击超过 " + injlimit + " 次的新IP";
        gv1.DataBind();
    }

    protected void gv1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        if (false == check) return;
        // The grid's own delete is cancelled and the row is deleted here by its ip key.
        e.Cancel = true;
        if (dc.Exc("delete from [sys_badips] where ip='" + e.Keys[0] + "'") > 0) {
            pn_msg.Text =  "删除IP " + e.Keys[0] + " 成功";
            gv1.DataBind();
        }
        else pn_msg.Text = "删除失败，请重试";
    }

    protected void DeleteAll_Click(object sender, EventArgs e)
    {
        if (false == check) return;
        if (dc.Exc("delete from [sys_badips]") > 0) {
            pn_msg.Text =  "清空黑名单成功";
            gv1.DataBind();
        }
        else pn_msg.Text = "清空黑名单失败，请重试";
    }

}
