/*
 * Lists, adds, edits and deletes unit rows in code_dw_yx. Page_Load rebuilds ds1's query on every
 * request from the pn_type and pn_fid filters, so each rebind uses the current selection. The
 * right_list and right_edit panels switch between the grid and the form. showedit either resets
 * the form or loads one row into it, and e_save_Click inserts or updates depending on e_isnew.
 * RowDeleting refuses to delete a unit while dependent rows refer to it.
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
/// 院系设置
/// </summary>
public partial class opt_yxsz : System.Web.UI.Page
{
    ControlSetting ct = new ControlSetting();
    SqlDatacns dc = new SqlDatacns();
    private bool check;
    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        if (!check)
            return;
        msg_panel.Text = "";
        e_msg.Text = "";
        if (!IsPostBack)
        {
            // Both type lists start on the same default value, so a new unit's type matches the
            // initial filter.
            ct.SetDropList(pn_type, ComSqlStr.dwtype, "学工");
            ct.SetDropList(e_type, ComSqlStr.dwtype, "学工");
            ct.SetDropList(pn_fid, ComSqlStr.xq);
        }

        // This is set on every request, not only the first, so a rebind during any postback runs a
        // query built from the current filters.
        ds1.ConnectionString = Config.Constr;
        ds1.SelectCommand = "select code as [编号],name as [院系名称],type as [类型],f_id as [所在校区] from [code_dw_yx] where 1=1";
        // Single quotes are doubled so that the value stays inside the SQL string literal.
        if (pn_type.SelectedValue != "")
            ds1.SelectCommand += " and type='" + pn_type.SelectedValue.Replace("'", "''") + "'";
        if (pn_fid.SelectedValue != "")
            ds1.SelectCommand += " and f_id like '%" + pn_fid.SelectedValue.Replace("'", "''") + "%'";
        ds1.SelectCommand += " order by type,code";
        // The grid is set up once, with 编号 as its data key. gv1_SelectedIndexChanged and
        // RowDeleting read that key.
        if (!IsPostBack)
            ct.SetGridView(gv1, ds1, "编号", 4);
    }
    protected void databind(object sender, EventArgs e)
    {
        gv1.DataBind();
    }
    protected void gv1_DataBound(object sender, EventArgs e)
    {
        if (!check)
            return;
        // The count comes from a separate Select call, which runs the query again.
        recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
    }
    protected void pn_back_Click(object sender, EventArgs e)
    {
        right_list.Visible = true;
        right_edit.Visible = false;
    }
    protected void pn_add_Click(object sender, EventArgs e)
    {
        showedit("");
    }
    protected void gv1_SelectedIndexChanged(object sender, EventArgs e)
    {
        showedit(gv1.DataKeys[gv1.SelectedIndex][0].ToString());
    }
    protected void RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        if (!check)
            return;
        string id = e.Keys[0].ToString();
        string name = e.Values[0].ToString();
        // Cancelling stops the data source's own delete, because the deletion is done by hand
        // below after the dependency checks.
        e.Cancel = true;

        int rc = 0;
        // References are counted in three tables. Any total above zero blocks the delete.
        rc += (int)dc.Scl("select count(*) from [code_dw_zy] where f_id='" + id.Replace("'", "''") + "'");
        rc += (int)dc.Scl("select count(*) from [code_dw_xzb] where yx='" + id.Replace("'", "''") + "'");
        rc += (int)dc.Scl("select count(*) from [sys_users] where yx='" + id.Replace("'", "''") + "'");
        if (rc > 0)
        {
            msg_panel.Text = "单位 [" + id + "." + name + "] 已存在附属数据，不能删除";
            return;
        }
        if (dc.Exc("delete from [code_dw_yx] where code='" + id.Replace("'", "''") + "'") > 0)
        {
            msg_panel.Text = "成功删除二级单位 [" + id + "." + name + "] ";
            // Rebinding refreshes the list after the row is removed.
            gv1.DataBind();
        }
        else
            msg_panel.Text = "删除二级单位 [" + id + "." + name + "] 失败，请重试";
    }
    private void showedit(string yid)
    {
        right_list.Visible = false;
        right_edit.Visible = true;
        // An empty code means a new unit.
        if (yid == "")//new
        {
            ct.ControlReset(right_edit);
            e_isnew.Checked = true;
            // The code is editable only for a new unit, because the update uses it in its where
            // clause and never changes it.
            e_code.Enabled = true;
            // A new unit's type is preset to the current list filter.
            ct.SetValue(e_type, pn_type.SelectedValue);
        }
        else
        {
            e_isnew.Checked = false;
            e_code.Enabled = false;
            object[] ov = dc.DBtopline("select code,name,f_id,type from [code_dw_yx] where code='" + yid.Replace("'", "''") + "'");
            // An empty result means no row with this code was found.
            if (ov.Length > 0)
            {
                ct.SetValue(e_code, ov[0]);
                ct.SetValue(e_name, ov[1]);
                ct.SetValue(e_fid, ov[2]);
                ct.SetValue(e_type, ov[3]);
            }
            else
                e_msg.Text = "单位信息读取失败[" + yid + "]";
        }
    }
    protected void e_save_Click(object sender, EventArgs e)
    {
        if (!check)
            return;
        string code = ct.GetValue(e_code);
        string name = ct.GetValue(e_name);
        string f_id = ct.GetValue(e_fid);
        string type = ct.GetValue(e_type);
        // The code must have at least two characters, and the name must not be empty.
        if (code.Length < 2 || name == "")
        {
            e_msg.Text = "请输入至少两位单位编号和单位全称";
            return;
        }
        if (e_isnew.Checked)//new
        {
            // Duplicate codes are rejected before the insert.
            if ((int)dc.Scl("select count(*) from [code_dw_yx] where code='" + code.Replace("'", "''") + "'") > 0)
            {
                e_msg.Text = "该单位编号已被使用，请另外指定";
                return;
            }
            if (dc.Exc("insert into [code_dw_yx] (code,name,f_id,type) values ('" + code.Replace("'", "''") + "','" + name.Replace("'", "''") + "','" + f_id.Replace("'", "''") + "','" + type.Replace("'", "''") + "')") > 0)
            {
                e_msg.Text = "新增单位成功";
                gv1.DataBind();
            }
            else
                e_msg.Text = "新增单位失败，请重试";
        }
        else
        {
            // Only name, f_id and type change. The code selects the row.
            if (dc.Exc("update [code_dw_yx] set name='" + name.Replace("'", "''") + "',f_id='" + f_id.Replace("'", "''") + "',type='" + type.Replace("'", "''") + "' where code='" + code.Replace("'", "''") + "'") > 0)
            {
                e_msg.Text = "编辑单位信息成功";
                gv1.DataBind();
            }
            else
                e_msg.Text = "编辑单位信息失败，请重试";
        }
    }
}
