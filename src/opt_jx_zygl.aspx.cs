/*
 * Manages the resource records in [zy_list] through a filtered grid and an edit panel that replace
 * each other on screen. Page_Load rebuilds ds1's select query on every request from the unit and
 * type dropdowns, so the grid, the record count and the export all use the current filter. Adding
 * or selecting a row goes through ShowEdit, which fills the panel and issues a form token.
 * e_submit_Click checks that token before it inserts or updates. A row delete runs ds1's
 * DeleteCommand unless gv1_RowDeleting cancels it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;

public partial class opt_jx_zygl : System.Web.UI.Page
{
    /// <summary>
    /// Result of MySession.CheckKey from Page_Load. Page_Load runs before the postback event
    /// handlers, so handlers that test this flag do nothing when the key check failed.
    /// </summary>
    private bool check;
    private SqlDatacns dc = new SqlDatacns();
    private SystemLogs sl = new SystemLogs();
    private ControlSetting cs = new ControlSetting();
    
    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        if (false == check) return;
        msg_panel.Text = "";
        e_msg.Text = "";
        if (false == IsPostBack) {
            app_order ao = new app_order();
            cs.SetDropList(pn_lx, ao.types);
            cs.SetDropList(e_type, ao.types);
            cs.SetDropList(pn_gldw, "select code, '['+ code +'] '+ name as name from [zy_dw]");
            cs.SetDropList(e_gldw, "select code, '['+ code +'] '+ name as name from [zy_dw]");
            // When nothing is selected and the list has more than one item, the second item (index
            // 1) is selected, so the first listing is already filtered by a unit.
            if (pn_gldw.SelectedValue == "" && pn_gldw.Items.Count > 1) pn_gldw.SelectedIndex = 1;
        }
        
        ds1.ConnectionString = Config.Constr;
        // The query is rebuilt on every request rather than kept between requests, so it always
        // follows the current dropdowns. The "where 1=1" lets each filter be appended as " and
        // ...". The alias 编号 is the name that DeleteCommand's @编号 parameter and the grid's key
        // refer to.
        ds1.SelectCommand = "select id as [编号], gldw as [管理单位], type as [类型], bh as [设备编号], mc as [名称], ksyrs as [同时容纳人数], szd as [所在地], kzqip as [控制器IP], isopen as [可约] from [zy_list] where 1=1";
        if (pn_gldw.SelectedValue != "") ds1.SelectCommand += " and gldw='" + Quote(pn_gldw.SelectedValue) + "'";
        if (pn_lx.SelectedValue != "") ds1.SelectCommand += " and type='" + Quote(pn_lx.SelectedValue) + "'";
        ds1.SelectCommand += " order by gldw, type, bh, id desc";
        ds1.DeleteCommand = "delete from [zy_list] where id=@编号";

        if (false == IsPostBack) cs.SetGridView(gv1, ds1, "编号", 4);
    }

    /// <summary>
    /// Convert.ToString turns null into an empty string, and each single quote is doubled so the
    /// text can sit inside a '...' SQL literal; for example a'b becomes a''b.
    /// </summary>
    private static string Quote(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    protected void gv1_DataBound(object sender, EventArgs e)
    {
        if (false == check) return;
        // The count comes from running ds1's select again, so it covers every filtered row, not
        // only the rows on the current grid page.
        recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
    }

    protected void databind(object sender, EventArgs e)
    {
        // Rebinding uses the select command that Page_Load has just rebuilt from the dropdowns.
        gv1.DataBind();
    }

    protected void pn_back_Click(object sender, EventArgs e)
    {
        right_edit.Visible = false;
        right_list.Visible = true;
        // The grid is rebound so that records saved in the edit panel show up in the list.
        gv1.DataBind();
    }

    protected void add_Click(object sender, EventArgs e)
    {
        if (false == check) return;
        ShowEdit("0");
    }

    protected void gv1_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (false == check) return;
        // The first data key of the selected row is passed to ShowEdit as the record id.
        ShowEdit(gv1.DataKeys[gv1.SelectedIndex].Values[0].ToString());
    }

    /// <summary>
    /// Clears the panel and applies defaults: the list's current unit, a fixed type and capacity 1.
    /// With id "0" the defaults stay and a submit will insert. Any other id overwrites them with
    /// the stored row, whose columns vs[0]..vs[7] match the select order. If no row is found, the
    /// defaults remain and a not-found message is shown.
    /// </summary>
    private void ShowEdit(string id)
    {
        right_edit.Visible = true;
        right_list.Visible = false;
        cs.ControlReset(right_edit);
        cs.SetValue(he_id, id);
        cs.SetValue(e_gldw, pn_gldw.SelectedValue);
        cs.SetValue(e_type, "PC终端");
        cs.SetValue(e_ksyrs, 1);
        // The token is stored in the hidden field, and e_submit_Click accepts a post only when
        // this value passes MySession.CheckFormToken.
        cs.SetValue(formtoken, MySession.SetFormToken());
        if (id != "0") {
            object[] vs = dc.DBtopline("select gldw, type, bh, mc, ksyrs, szd, kzqip, isopen from [zy_list] where id='" + id + "'");
            if (vs.Length > 0) {
                cs.SetValue(e_gldw, vs[0]);
                cs.SetValue(e_type, vs[1]);
                cs.SetValue(e_bh, vs[2]);
                cs.SetValue(e_mc, vs[3]);
                cs.SetValue(e_ksyrs, vs[4]);
                cs.SetValue(e_szd, vs[5]);
                cs.SetValue(e_kzqip, vs[6]);
                cs.SetValue(e_isopen, vs[7]);
            }
            else e_msg.Text = "指定项数据不存在，请重试";
        }
    }

    protected void gv1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        if (false == check) return;
        // Any zy_orders row referencing this resource id cancels the event, so ds1's DeleteCommand
        // never runs for it.
        if ((int)dc.Scl("select count(*) from [zy_orders] where zyid='" + e.Keys[0] + "'") > 0) {
            e.Cancel = true;
            msg_panel.Text = "不能删除有预约记录的资源";
        }
    }
    
    protected void e_submit_Click(object sender, EventArgs e)
    {
        if (false == check) return;
        // A token that fails the check, for example when the same form is posted twice, stops the
        // save before any SQL runs.
        if (false == MySession.CheckFormToken(formtoken.Value)) {
            e_msg.Text = "系统已经处理，请勿重复提交";
            return;
        }
        // An id of 0 from the hidden field means insert; any other id updates that row.
        int intid = cs.GetIntValue(he_id);
        string sql = "";
        // isopen is appended as the boolean's text, True or False, which SQL Server converts when
        // storing it in a bit column.
        if (intid == 0) sql
            = "insert into [zy_list] (gldw, type, bh, mc, ksyrs, szd, kzqip, isopen) values ('"
            + Quote(cs.GetValue(e_gldw)) + "', '"
            + Quote(cs.GetValue(e_type)) + "', '"
            + Quote(cs.GetValue(e_bh)) + "', '"
            + Quote(cs.GetValue(e_mc)) + "', '"
            + Quote(cs.GetValue(e_ksyrs)) + "', '"
            + Quote(cs.GetValue(e_szd)) + "', '"
            + Quote(cs.GetValue(e_kzqip)) + "', '"
            + e_isopen.Checked + "')";
        else sql
            = "update [zy_list] set gldw='"
            + Quote(cs.GetValue(e_gldw)) + "', type='"
            + Quote(cs.GetValue(e_type)) + "', bh='"
            + Quote(cs.GetValue(e_bh)) + "', mc='"
            + Quote(cs.GetValue(e_mc)) + "', ksyrs='"
            + Quote(cs.GetValue(e_ksyrs)) + "', szd='"
            + Quote(cs.GetValue(e_szd)) + "', kzqip='"
            + Quote(cs.GetValue(e_kzqip)) + "', isopen='"
            + e_isopen.Checked + "' where id='"
            + intid + "'";
        // Any affected row count above zero counts as success, and both outcomes are logged with
        // the record's code and name.
        if (dc.Exc(sql) > 0) {
            e_msg.Text = "成功保存信息";
            sl.Save("Suc", cs.GetValue(e_bh) + ", " + cs.GetValue(e_mc));
            // A new token is generated after an insert but not written into formtoken, so the form
            // still holds the token it was posted with.
            if (intid == 0) MySession.SetFormToken();
        }
        else {
            e_msg.Text = "保存信息失败，请重试";
            sl.Save("Err", cs.GetValue(e_bh) + ", " + cs.GetValue(e_mc));
        }
    }

    protected void pn_import_Click(object sender, EventArgs e)
    {
        if (false == check) return;
        Response.Redirect("opt_jx_zydr.aspx?key=" + MySession.Key);
    }
    
    protected void pn_export_Click(object sender, EventArgs e)
    {
        if (false == check) return;
        // The filtered select command is passed to the export page through the session key tmpsql.
        Session["tmpsql"] = ds1.SelectCommand;
        Response.Redirect("~/Export.aspx?key=" + MySession.Key);
    }

}
