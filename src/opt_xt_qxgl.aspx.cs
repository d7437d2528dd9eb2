/*
 * Lists non-top-level sys_sorts entries that have a link, and the grid edits them in place through
 * ds1's UpdateCommand. A batch tool adds a chosen role to the roles text of checked rows, or
 * removes it from them. Each role is stored as ", code" inside that text, for example ", a, b".
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;

public partial class opt_xt_qxgl : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (false == MySession.CheckKey()) return;
        ds1.ConnectionString = Config.Constr;
        ControlSetting cs = new ControlSetting();
        cs.SetDropList(pn_roles, "select code,name from code_role order by taxis");
        ds1.SelectCommand = "select id as [编号],title as [名称],f_id as [上级栏目],roles as [权限] from [sys_sorts] where s_id=1 and f_id <>0 and link<>'' order by f_id,taxis,id";
        ds1.UpdateCommand = "update [sys_sorts] set title=@名称, f_id=@上级栏目,roles=@权限 where (id=@编号)";
        if (false == IsPostBack) {
            cs.SetGridView(gv1, ds1, "编号", 3);
            gv1.AllowPaging = false;
        }
        recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
    }

    protected void sel_all_CheckedChanged(object sender, EventArgs e)
    {
        msg_panel.Text = "";
        // The header checkbox's state is copied to the sel checkbox of every grid row.
        bool selchk = ((CheckBox)gv1.HeaderRow.FindControl("sel_all")).Checked;
        foreach (GridViewRow row in gv1.Rows) {
            ((CheckBox)row.Cells[0].FindControl("sel")).Checked = selchk;
        }
    }
    
    protected void sel_submit_Click(object sender, EventArgs e)
    {
        if (false == MySession.CheckKey()) return;
        if (pn_roles.SelectedValue == "") {
            msg_panel.Text = "请选择用户角色";
            return;
        }
            
        SqlDatacns dc = new SqlDatacns();
        // Null roles become '' first, because concatenating onto NULL in SQL Server yields NULL.
        dc.Exc("update [sys_sorts] set roles='' where roles is null");
        string sortid = "";
        string role = Quote(pn_roles.SelectedValue);
        int counter = 0;
        for (int i = 0; i < gv1.Rows.Count; i++) {
            if (((CheckBox)gv1.Rows[i].Cells[0].FindControl("sel")).Checked) {
                sortid = gv1.DataKeys[i].Value.ToString();
                // counter adds up the rows affected by each statement, and any sel_ex value other
                // than add or move does nothing.
                switch (sel_ex.SelectedValue) {
                    case "add": 
                        // Appends ", role" only when roles does not already contain it; for
                        // example '' becomes ', a', and ', a' then becomes ', a, b'.
                        counter += dc.Exc("update [sys_sorts] set roles=roles + ', "
                              + role + "' where id='"
                              + Quote(sortid) + "' and  (not (roles like '%, "
                              + role + "%'))");
                        break;
                    case "move":
                        // Removes every ", role" occurrence; for example ', a, b' with role a
                        // becomes ', b'.
                        counter += dc.Exc("update [sys_sorts] set roles=replace(roles,', "
                              + role + "','') where id='"
                              + Quote(sortid) + "' and (roles like '%, "
                              + role + "%')");
                        break;
                }
            }
        }
        ((CheckBox)gv1.HeaderRow.FindControl("sel_all")).Checked = false;
        gv1.DataBind();
        msg_panel.Text = "已经批量操作 " + counter + " 条记录";
    }

    private static string Quote(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }
}
