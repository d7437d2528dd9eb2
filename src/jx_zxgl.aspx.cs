/*
 * Shows every resource in zy_list together with its order for one chosen date, optionally limited
 * to one managing unit. Each request rebuilds ds1's query from pn_yydate and pn_gldw, so any
 * rebind reflects the current choices. gv1_DataBound shows the row count and hands the grid to
 * ReplaceCol.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// 座席管理
/// </summary>
public partial class opt_jx_zxgl : System.Web.UI.Page
{
    ControlSetting cs = new ControlSetting();

    private bool check;
    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        if (!check)
            return;
        msg_panel.Text = "";
        if (!IsPostBack)
        {
            cs.SetDropList(pn_gldw, "select code, '['+ code +'] '+ name as name from [zy_dw]");
            // When nothing is selected and there is more than one item, the second item is chosen,
            // so the list starts filtered to a unit.
            if (pn_gldw.SelectedValue == "" && pn_gldw.Items.Count > 1)
                pn_gldw.SelectedIndex = 1;
            app_order ao = new app_order();
            ao.SetOrderDates(pn_yydate, 7);
        }
        ds1.ConnectionString = Config.Constr;
        // The date is part of the join condition, not the where clause, so resources with no order
        // that day still appear with empty order columns.
        ds1.SelectCommand = "select l.id as [编号], l.mc as [资源名称], state as [当前状态], o.username as [预约账号], u.xm as [姓名], u.yddh as [联系电话], yycols as [时间段], yycode as [预约授权码], issh as [审核], signed as [签到] from [zy_list] l left join [zy_orders] o on o.zyid=l.id and o.zytime='" + pn_yydate.SelectedValue.Replace("'", "''") + "' left join [sys_users] u on o.username=u.username  where 1=1";
        if (pn_gldw.SelectedValue != "")
            ds1.SelectCommand += " and l.gldw='" + pn_gldw.SelectedValue.Replace("'", "''") + "'";
        ds1.SelectCommand += " order by o.zytime desc, l.mc, o.id desc";
        if (!IsPostBack)
            cs.SetGridView(gv1, ds1, "", 4);
    }
    protected void gv1_DataBound(object sender, EventArgs e)
    {
        if (!check)
            return;
        // The count comes from a separate Select call, which runs the query again.
        recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
        app_order ao = new app_order();
        ao.ReplaceCol(gv1, 7);
    }
    protected void databind(object sender, EventArgs e)
    {
        gv1.DataBind();
    }
}
