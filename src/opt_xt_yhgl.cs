/*
 * User administration for sys_users. Page_Load rebuilds the listing query from the kind, role,
 * unit, number and name filters on every request and assigns it to ds1, so gv1 binds with the
 * current filter values. Editing swaps the list panel for an edit panel filled through Userinf.
 * Saving writes the edited fields through Userinf.Update and then the user number with a separate
 * update. Deleting goes through Userinf.Delete. right_list and right_edit are toggled to show one
 * view at a time.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Linq;
using System.Xml.XPath;

public partial class opt_xt_yhgl : System.Web.UI.Page
{
    private Userinf us = new Userinf();
    private ControlSetting ct = new ControlSetting();
    private SqlDatacns dc = new SqlDatacns();
    private bool check;

    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        if (!check) return;

        msg_panel.Text = "";
        msg_reg.Text = "";
        if (!IsPostBack)
        {
            // Drop-downs are filled only on first load, so posted selections are kept across
            // postbacks.
            ct.SetDropList(e_dwlx, ComSqlStr.dwtype, "学工");
            ct.SetDropList(yx, ComSqlStr.yx);
            ct.SetDropList(list_userkind, "select code,name from [code_userkind]", "sir");
            ct.SetDropList(list_role, @"select code,name from code_role where f_id='sir' order by taxis");
        }

        // Unit is matched by prefix and the other filters by substring. An empty value gives '%%',
        // which matches every non-null value; for example, unit "01" gives like '01%'.
        string sqlcmd = @"select u.id as [编号], u.active as [状态], u.yx as [单位], u.subyx as [子单位], u.userkind as [类型], u.roles as [角色], u.username as [用户名], u.bh as [学/工号], u.xm as [姓名], u.xb as [性别], u.email as [电邮] from [sys_users] u "
            + @" where u.userkind like '%" + list_userkind.SelectedValue.Replace("'", "''")
            + @"%' and u.roles like '%" + list_role.SelectedValue.Replace("'", "''")
            + @"%' and u.yx like '" + yx.SelectedValue.Replace("'", "''")
            + @"%' and u.bh like '%" + sc_bh.Text.Replace("'", "''")
            + @"%' and u.xm like '%" + sc_xm.Text.Replace("'", "''")
            + @"%' order by u.yx, u.subyx, u.roles, u.username";
        ds1.ConnectionString = Config.Constr;
        ds1.SelectCommand = sqlcmd;

        if (!IsPostBack)
        {
            ct.SetGridView(gv1);
            gv1.DataKeyNames = new string[] { "编号" };
            gv1.AllowSorting = true;
        }
    }

    protected void gv1_DataBound(object sender, EventArgs e)
    {
        if (!check) return;
        // The label count comes from running the data source select a second time.
        recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
    }

    protected void list_userkind_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Roles are reloaded for the chosen user kind before the grid rebinds with the new filter.
        ct.SetDropList(list_role, @"select code,name from code_role where f_id='" + list_userkind.SelectedValue.Replace("'", "''") + "' order by taxis");
        gv1.DataBind();
        right_list.Visible = true;
        right_edit.Visible = false;
    }

    protected void databind(object sender, EventArgs e)
    {
        gv1.DataBind();
        right_list.Visible = true;
        right_edit.Visible = false;
    }

    protected void e_dwlx_SelectedIndexChanged(object sender, EventArgs e)
    {
        ct.SetDropList(e_ssdw, ComSqlStr.getyx(e_dwlx.SelectedValue));
    }

    protected void Back_Click(object sender, EventArgs e)
    {
        right_list.Visible = true;
        right_edit.Visible = false;
        gv1.DataBind();
    }

    protected void gv1_RowEditing(object sender, GridViewEditEventArgs e)
    {
        right_list.Visible = false;
        right_edit.Visible = true;
        // Cancelling stops the grid's inline edit mode; SelectedIndex marks the row, and editing
        // happens in the separate panel.
        e.Cancel = true;

        gv1.SelectedIndex = e.NewEditIndex;
        if (us.GetinfByID(Convert.ToInt32(gv1.DataKeys[e.NewEditIndex].Value)))
        {
            e_usname.Text = us.username;
            e_email.Text = us.email;
            usid.Value = us.userid.ToString();

            // Unit codes 00 and 98 load the 行政 or 勤工 unit lists with the sub-unit preselected; any
            // other code uses the general unit list preselected with yx.
            if (us.yx == "00")
                ct.SetDropList(e_ssdw, ComSqlStr.getyx("行政"), us.subyx);
            else if (us.yx == "98")
                ct.SetDropList(e_ssdw, ComSqlStr.getyx("勤工"), us.subyx);
            else
                ct.SetDropList(e_ssdw, ComSqlStr.yx, us.yx);

            ct.SetDropList(e_role, @"select code,name from code_role where f_id='" + us.userkind + "' order by taxis", us.roles);

            Userinf_Com yh = new Userinf_Com(us.userid);
            e_yhbh.Text = yh.bh;
            // The user number is editable only for the sir user kind.
            if (us.userkind == "sir")
                e_yhbh.ReadOnly = false;
            else
                e_yhbh.ReadOnly = true;
        }
        else
            msg_reg.Text = "找不到指定用户";

    }

    protected void clk_save_Click(object sender, EventArgs e)
    {
        if (!check) return;

        right_list.Visible = false;
        right_edit.Visible = true;

        // usid is the hidden field set in gv1_RowEditing; a value of 0 stops the save.
        int yhid = Convert.ToInt32(usid.Value);
        if (yhid == 0) { msg_reg.Text = "无法获取参数，请重试"; return; }

        // The stored record is reloaded first so that fields not on the form keep their values.
        us.GetinfByID(yhid);
        us.username = e_usname.Text;
        // The password changes only when a new one is typed, and it is stored as the MD5Encrypt
        // result.
        if (e_newpsw.Text != "") us.password = us.MD5Encrypt(e_newpsw.Text);
        us.email = e_email.Text;
        // The unit is the first two characters of the selected sub-unit; for example, "0102" gives
        // yx "01" and subyx "0102".
        us.yx = e_ssdw.SelectedValue.Substring(0, 2);
        us.subyx = e_ssdw.SelectedValue;
        us.roles = e_role.SelectedValue;
        if (us.Update())
        {
            msg_reg.Text = "修改信息成功";
            // The user number is written only after Update succeeds and only when the box is not
            // empty.
            if (e_yhbh.Text != "")
                dc.Exc(@"update[sys_users] set bh = '" + e_yhbh.Text.Replace("'", "''") + "' where id='" + us.userid + "'");
        }
        else
            msg_reg.Text = "修改信息失败，该登录名已被他人占用，请重新设定";
    }

    protected void gv1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        if (!check) return;
        // The grid's own delete is cancelled, and the row's key is used to delete through Userinf
        // instead.
        e.Cancel = true;

        if (us.GetinfByID(Convert.ToInt32(gv1.DataKeys[e.RowIndex].Value)))
        {
            if (!us.Delete())
            { msg_panel.Text = "删除指定用户失败，请重试"; return; }

            msg_panel.Text = "删除指定用户成功";
            gv1.DataBind();
        }
        else
            msg_panel.Text = "找不到指定用户";
    }

}
