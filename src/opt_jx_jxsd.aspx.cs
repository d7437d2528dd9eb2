/*
 * Keeps the rows of [code_xq] through a list panel and an edit panel. Each handler that tests
 * check returns early when MySession.CheckKey failed in Page_Load. Page_Load points ds1 at the
 * table on every request. The grid deletes rows through ds1, and gv1_RowDeleting can cancel a
 * delete first. Selecting a row loads it into the edit panel and stores its original code in
 * he_xqdm, so e_submit_Click can still find the row after the code is changed.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class opt_jx_jxsd : System.Web.UI.Page { 
    SqlDatacns dc = new SqlDatacns();
    SystemLogs sl = new SystemLogs();
    ControlSetting cs = new ControlSetting();
    bool check;

	protected void Page_Load(object sender, EventArgs e){
        check = MySession.CheckKey();
        if (!check) return;
        msg_panel.Text = "";
        e_msg.Text = "";
        // These are set before the IsPostBack branch, so postback events such as the grid delete
        // and the DataBound count use the same commands.
        ds1.ConnectionString = Config.Constr;
        ds1.SelectCommand = "select * from [code_xq] order by code desc";
        ds1.DeleteCommand = "delete from [code_xq] where code=@code";
        if (!IsPostBack) {
            cs.SetGridView(gv1, ds1, "code", 4);
            gv1.AutoGenerateColumns = false;
        }
    }
    #region Panel list
    protected void gv1_DataBound(object sender, EventArgs e){
        if (!check) return;
        // Re-runs the select and counts the whole result, not just the grid rows on screen.
        recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
    }
    protected void add_Click(object sender, EventArgs e){
        if (!check) return;
        // Only one placeholder row with code 'new' is allowed, because a second one would make the
        // update by code='new' change both.
        if ((int)dc.Scl("select count(*) from [code_xq] where code='new'")<=0) {
            if (dc.Exc("insert into [code_xq] (code) values ('new')")>0) {
                msg_panel.Text = "新增学期成功，请编辑学期信息";
                sl.Save("Add", "新增学期");
                gv1.DataBind();
            } else {
                msg_panel.Text = "新增失败，请重试";
            }                        
        } else msg_panel.Text = "已新增空学期，请编辑学期信息"; 
    }
    protected void pn_back_Click(object sender, EventArgs e){
        right_edit.Visible = false;
        right_list.Visible = true;
        gv1.DataBind();
    }   
    protected void gv1_RowDeleting(object sender, GridViewDeleteEventArgs e){
        if (!check) return;
        // Runs before ds1.DeleteCommand and cancels the delete when iskkxq is true; the cast
        // expects a non-null bit.
        if ((bool)dc.Scl("select iskkxq from [code_xq] where code='" + SqlEsc(e.Keys[0].ToString()) + "'")){
            e.Cancel = true;
            msg_panel.Text = "不能删除活动学期";
        }
    }
    #endregion
    #region Panel edit
    protected void gv1_SelectedIndexChanged(object sender, EventArgs e){
        if (!check) return;
        right_edit.Visible = true;
        right_list.Visible = false;
        cs.ControlReset(right_edit);
        string s = gv1.DataKeys[gv1.SelectedIndex].Values[0].ToString();
        // he_xqdm keeps the original key for the where clause, because e_xqdm may be edited.
        cs.SetValue(he_xqdm, s);
        cs.SetValue(e_xqdm, s);
        // Only the placeholder row may have its code changed.
        if (s == "new")
            e_xqdm.Enabled = true;
        else
            e_xqdm.Enabled = false;
        // DBtopline returns the values in select order, so o[0] to o[4] match name through xqend;
        // an empty array means no row.
        object[] o = dc.DBtopline("select name, iskkxq, weeks, xqstr, xqend from [code_xq] where code='" + SqlEsc(s) + "'");
        if (o.Length > 0) {
            cs.SetValue(e_xqmc, o[0]);
            cs.SetValue(e_iskkxq, o[1]);
            cs.SetValue(e_weeks, o[2]);
            cs.SetValue(e_xksj_str, o[3]);
            cs.SetValue(e_xksj_end, o[4]);
        } else {
            e_msg.Text = "学期数据不存在，请重试";
        }
    }

    protected void e_submit_Click(object sender, EventArgs e){
        if (!check) return;
        // Every value goes through SqlEsc, so a quote is doubled inside the literal; for example
        // O'Neil is written as O''Neil.
        string sql = "update [code_xq] set code='" + SqlEsc(cs.GetValue(e_xqdm))
            + "', name='" + SqlEsc(cs.GetValue(e_xqmc)) + "', iskkxq='" + SqlEsc(cs.GetValue(e_iskkxq))
            + "', weeks='" + SqlEsc(cs.GetValue(e_weeks))
            + "', xqstr='" + SqlEsc(cs.GetValue(e_xksj_str)) + "', xqend='" + SqlEsc(cs.GetValue(e_xksj_end))
            + "' where code='" + SqlEsc(he_xqdm.Value) + "'";
        if (dc.Exc(sql) > 0) {
            // Clears iskkxq on every row except the one with the saved code (the new code, not
            // he_xqdm), so that row keeps its flag.
            if (e_iskkxq.Checked) dc.Exc("update [code_xq] set iskkxq='" + false + "' where code<>@code", new System.Data.SqlClient.SqlParameter("@code", cs.GetValue(e_xqdm)));
            e_msg.Text = "编辑成功";
            sl.Save("Edit", "编辑学期成功" + cs.GetValue(e_xqdm));
        } else {
            e_msg.Text = "编辑失败，请重试";
            sl.Save("Err", "编辑学期失败" + cs.GetValue(e_xqdm));
        }
    }
    #endregion 

    private static string SqlEsc(string s) {
        // A null becomes an empty literal. Doubling each single quote keeps the value inside its
        // quotes.
        return s == null ? "" : s.Replace("'", "''");
    }
}
