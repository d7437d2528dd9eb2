/*
 * Lists reservation rows from zy_orders joined to zy_list and sys_users, filtered by the pn_gldw
 * and pn_yydate selections. An operator can change issh on one row, delete one row, or apply a
 * batch action to the checked rows. Page_Load rebuilds ds1.SelectCommand on every request, so each
 * later DataBind in the handlers re-queries with the current filters. Every handler except
 * sel_all_CheckedChanged first tests the check flag set in Page_Load, and does nothing when the
 * session key check failed.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class opt_jx_yysp : System.Web.UI.Page
{
    protected DropDownList pn_gldw;
    protected DropDownList pn_yydate;
    protected Label msg_panel;
    protected GridView gv1;
    protected SqlDataSource ds1;
    protected DropDownList sel_ex;
    protected Button sel_submit;
    protected Label recordcount;
    protected HtmlGenericControl right_list;

    SqlDatacns dc = new SqlDatacns();
    SystemLogs sl = new SystemLogs();
    ControlSetting cs = new ControlSetting();
    bool check;
    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        if (!check)
        {
            return;
        }

        msg_panel.Text = "";
        if (!IsPostBack)
        {
            cs.SetDropList(pn_gldw, @"select code, '['+ code +'] '+ name as name from [zy_dw]");
            // If nothing is selected and the list holds more than item 0, index 1 becomes the
            // default unit.
            if (pn_gldw.SelectedValue == "" && pn_gldw.Items.Count > 1)
            {
                pn_gldw.SelectedIndex = 1;
            }
            cs.SetDropList(pn_yydate, @"select distinct zytime as code,zytime as name from zy_orders");
            
            // Item 0 is reused as the no-filter entry: its empty value makes the date test below
            // skip the zytime condition. This assumes SetDropList leaves at least one item in the
            // list.
            pn_yydate.Items[0].Value = "";
            pn_yydate.Items[0].Text = "所有预约";
        }

        ds1.ConnectionString = Config.Constr;
        // The comma joins act as inner joins, so an order whose zyid or username has no match in
        // zy_list or sys_users is not listed.
        ds1.SelectCommand = @"select o.id as [编号], o.zytime as [日期], l.mc as [资源名称], o.username as [预约账号], u.xm as [姓名], yycols as [时间段], yycode as [预约授权码], issh as [审核], signed as [签到] from [zy_orders] o, [zy_list] l, [sys_users] u where o.zyid=l.id and o.username=u.username";

        if (pn_yydate.SelectedValue != "")
        {
            ds1.SelectCommand += " and o.zytime='" + SqlText(pn_yydate.SelectedValue) + "'";
        }
        
        if (pn_gldw.SelectedValue != "")
        {
            ds1.SelectCommand += " and l.gldw='" + SqlText(pn_gldw.SelectedValue) + "'";
        }

        ds1.SelectCommand += " order by o.zytime desc, l.mc, o.id desc";

        if (!IsPostBack)
        {
            cs.SetGridView(gv1, ds1, "编号", 4);
        }
    }

    /// <summary>
    /// Doubles single quotes, so a value such as a'b is embedded as 'a''b'; Convert.ToString turns
    /// null into an empty string.
    /// </summary>
    private static string SqlText(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    protected void gv1_DataBound(object sender, EventArgs e)
    {
        if (!check)
        {
            return;
        }
        // Counts matching rows by running ds1's select again; the DataView cast holds while the
        // data source is in DataSet mode.
        recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
        app_order ao = new app_order();
        ao.ReplaceCol(gv1, 7);
    }

    protected void databind(object sender, EventArgs e)
    {
        gv1.DataBind();
    }
    protected void gv1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        if (!check)
        {
            return;
        }
        // The grid's own delete is always cancelled, and removal goes through DeleteOneOrder; the
        // grid is rebound only when that returns true. The cast needs the 编号 key to arrive as a
        // boxed int.
        e.Cancel = true;
        int id = (int)e.Keys[0];
        app_order ao = new app_order();
        if (ao.DeleteOneOrder(id))
        {
            msg_panel.Text = "删除预约并释放资源成功";
            gv1.DataBind();
        }
        else
        {
            msg_panel.Text = "删除预约失败，请重试";
        }
    }

    protected void gv1_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (!check)
        {
            return;
        }
        // The key is shown first and stays visible when Exc does not return a positive number; a
        // positive result replaces it with the success text and rebinds.
        msg_panel.Text = gv1.DataKeys[gv1.SelectedIndex][0].ToString();
        if (dc.Exc(@"update [zy_orders] set issh=issh-1 where id='" + gv1.DataKeys[gv1.SelectedIndex][0] + "'") > 0)
        {
            msg_panel.Text = "操作成功";
            gv1.DataBind();
        }
    }
    protected void sel_all_CheckedChanged(object sender, EventArgs e)
    {
        // Copies the header checkbox state to the sel checkbox in each current grid row; this
        // handler does not test check.
        bool b = ((CheckBox)gv1.HeaderRow.FindControl("sel_all")).Checked;
        foreach (GridViewRow gvr in gv1.Rows)
        {
            ((CheckBox)gvr.Cells[0].FindControl("sel")).Checked = b;
        }
    }
    protected void sel_submit_Click(object sender, EventArgs e)
    {
        if (!check)
        {
            return;
        }
        string dw = MySession.UserDW;
        if (sel_ex.SelectedValue == @"")
        {
            msg_panel.Text = "请选择要批量执行的操作";
            return;
        }
        int id = 0;
        int opok = 0;
        int ok = 0;
        msg_panel.Text = "";

        for (int i = 0; i < gv1.Rows.Count; i++)
        {
            if (((CheckBox)gv1.Rows[i].Cells[0].FindControl("sel")).Checked)
            {
                // DataKeys[i] lines up with Rows[i], so each checked row yields its own 编号 value.
                id = Convert.ToInt32(gv1.DataKeys[i].Value);
                switch (sel_ex.SelectedValue)
                {
                    case "sh":
                        // Concatenating true yields the text True, and false yields False; that
                        // text is what issh receives.
                        opok = dc.Exc(@"update [zy_orders] set issh='" + true + "' where id='" + id + "'");
                        if (opok > 0)
                        {
                            ok += opok;
                            sl.Save("Edit", "[yysp] 批量审核 (" + id + ")");
                        }
                        break;
                    case "nsh":
                        opok = dc.Exc(@"update [zy_orders] set issh='" + false + "' where id='" + id + "'");
                        if (opok > 0)
                        {
                            ok += opok;
                            sl.Save("Edit", "[yysp] 批量取消审核 (" + id + ")");
                        }
                        break;
                    case "del":
                        // The signed='False' condition leaves signed rows in place; they add
                        // nothing to ok and are not logged. Example: three rows are checked for
                        // del and one is signed; if Exc returns 1 for each of the other two, the
                        // message reports 2.
                        opok = dc.Exc(@"delete from [zy_orders] where signed='" + false + "' and id='" + id + "'");
                        if (opok > 0)
                        {
                            ok += opok;
                            sl.Save("Del", "[yysp] 批量删除申请 (" + id + ")");
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        ((CheckBox)gv1.HeaderRow.FindControl("sel_all")).Checked = false;

        // The rebind happens before the total is shown, so the rows already reflect the batch.
        gv1.DataBind();

        msg_panel.Text = "已批量处理 " + ok + " 条记录";
    }
}
