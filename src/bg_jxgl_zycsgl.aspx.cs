/*
 * Maintains the zy_dw table. The grid lists its rows, pn_adddw_Click inserts a code and name after
 * a uniqueness check, and selecting a row opens right_edit for that row's details and order dates.
 * he_id carries the selected code from ShowEdit to e_submit_Click across the postback. Deletion
 * runs through ds1.DeleteCommand, whose @代码 parameter is filled from the grid's 代码 key;
 * gv1_RowDeleting cancels it while any zy_list row names that code in gldw.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public class opt_jx_zycsgl : System.Web.UI.Page
{
    protected TextBox pn_dwcode;
    protected TextBox pn_dwname;
    protected LinkButton pn_adddw;
    protected Label msg_panel;
    protected LinkButton pn_back;
    protected GridView gv1;
    protected SqlDataSource ds1;
    protected Label recordcount;
    protected HtmlGenericControl right_list;
    protected Label e_msg;
    protected HiddenField he_id;
    protected HiddenField formtoken;
    protected TextBox e_csid;
    protected TextBox e_csmc;
    protected TextBox e_zby;
    protected TextBox e_zbydh;
    protected CheckBox e_autosh;
    protected CheckBoxList e_times;
    protected Button e_submit;
    protected HtmlGenericControl right_edit;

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

        ds1.ConnectionString = Config.Constr;
        ds1.SelectCommand = @"select code as [代码], name as [名称], zby as [值班员], zbydh as [联系电话], isautosh as [自动审核] from [zy_dw]";
        ds1.DeleteCommand = @"delete from [zy_dw] where code=@代码";

        if (!IsPostBack)
        {
            cs.SetGridView(gv1, ds1, "代码", 4);
        }
    }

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
        recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
    }


    protected void pn_adddw_Click(object sender, EventArgs e)
    {
        if (!check)
        {
            return;
        }
        string newcode = cs.GetValue(pn_dwcode);
        string newname = cs.GetValue(pn_dwname);

        if (newcode == "" || newname == "")
        {
            msg_panel.Text = "单位代码、名称不可为空";
            return;
        }
        // The count tests code or name, so a clash on either one rejects the new row; an existing
        // code paired with a new name still counts 1.
        if ((int)dc.Scl(@"select count(*) from [zy_dw] where code='" + SqlText(newcode) + @"' or name='" + SqlText(newname) + "'") > 0)
        {
            msg_panel.Text = "该单位代码/名称已被占用，请查证后重试";
            return;
        }

        // Only code and name are inserted; zby, zbydh and isautosh start with whatever the table
        // supplies.
        if (dc.Exc(@"insert into [zy_dw] (code,name) values ('" + SqlText(newcode) + "', '" + SqlText(newname) + "')") > 0)
        {
            msg_panel.Text = "新增单位成功";
            sl.Save("Add", "新增单位" + newname);
            gv1.DataBind();
        }
        else
        {
            msg_panel.Text = "新增单位失败，请重试";
        }
    }

    #region 显示单位信息

    protected void gv1_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (!check)
        {
            return;
        }
        ShowEdit(gv1.DataKeys[gv1.SelectedIndex][0].ToString());

    }
    private void ShowEdit(string csid)
    {
        if (!check)
        {
            return;
        }
        right_edit.Visible = true;
        right_list.Visible = false;
        // he_id, not the editable e_csid box, decides which row e_submit_Click updates, so typing
        // into e_csid does not change the code.
        he_id.Value = csid;
        e_csid.Text = csid;
        object[] objs = dc.DBtopline(@"select name,zby,zbydh,isautosh from [zy_dw] where code='" + SqlText(csid) + "'");
        // Indexes follow the select list: 0 name, 1 zby, 2 zbydh, 3 isautosh. With no matching row
        // the boxes keep their current values.
        if (objs.Length > 0)
        {
            cs.SetValue(e_csmc, objs[0]);
            cs.SetValue(e_zby, objs[1]);
            cs.SetValue(e_zbydh, objs[2]);
            cs.SetValue(e_autosh, objs[3]);
        }
        app_order o = new app_order();
        o.SetOrderDates(e_times, csid);
    }

    #endregion
    protected void e_submit_Click(object sender, EventArgs e)
    {
        if (!check)
        {
            return;
        }
        // e_autosh.Checked is written as the text True or False. The code column itself is never
        // updated here.
        if (dc.Exc(@"update [zy_dw] set name='" + SqlText(cs.GetValue(e_csmc)) + "', zby='" + SqlText(cs.GetValue(e_zby)) + "', zbydh='" + SqlText(cs.GetValue(e_zbydh)) + "', isautosh='" + e_autosh.Checked + "' where code='" + SqlText(he_id.Value) + "'") > 0)
        {
            e_msg.Text = "成功保存信息";
            gv1.DataBind();
        }
        else
            e_msg.Text = "信息保存失败，请重试";

        // The order dates are saved whether or not the update above reported success.
        app_order o = new app_order();
        o.SaveOrderDates(e_times, he_id.Value);
    }
    protected void gv1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        if (!check)
        {
            return;
        }
        if ((int)dc.Scl(@"select count(*) from [zy_list] where gldw='" + SqlText(e.Keys[0]) + "'") > 0)
        {
            // Without the cancel, the grid goes on to run ds1.DeleteCommand for that code.
            e.Cancel = true;
            msg_panel.Text = "该管理单位名下有资源登记，不能删除";
        }
    }
    protected void pn_back_Click(object sender, EventArgs e)
    {
        // Only swaps the panels back; it neither rebinds nor tests check.
        right_edit.Visible = false;
        right_list.Visible = true;
    }
}
