/*
 * Lists and edits rows of [posts] with categories from [posts_sorts]. A two-character id is a
 * top-level category, and its children are that id plus two characters. Page_Load rebuilds ds
 * (children of pn_flm) and ds2 (posts under the pn_flm prefix) on every request, and pn_sch_Click
 * filters ds2 further. Editing and adding both go through SetEditDiv, which loads a post by id
 * ("0" for new), and saveinf, which uploads an optional attachment and then adds or updates.
 * Deleting moves a post to sort '00XX', and each change reloads Com_Posts.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class opt_xxfb : System.Web.UI.Page { 
    ControlSetting cs = new ControlSetting();
    SqlDatacns dc = new SqlDatacns();
    SystemLogs Syslog = new SystemLogs();
    bool check; 

	protected void Page_Load(object sender, EventArgs e){
        check = MySession.CheckKey();
        if (!check) return;
        msg_panel.Text = "";
        msg_postinf.Text = "";
        msg_fileup.Text = "";
        ds.ConnectionString = dc.Constr;
        // Each '_' matches one character, so '01' matches '0101' but neither '01' nor '010101'.
        ds.SelectCommand = "select id as code,name from [posts_sorts] where id like '" + SqlEsc(pn_flm.SelectedValue) + "__'";
        string s = "select p.id as [编号],title as [标题],s.name as [栏目],writer as [发布者],posttime as [发布时间] from [posts] p,[posts_sorts] s where p.sort=s.id";
        // '%' matches children at any depth under the prefix; with nothing selected there is no
        // filter.
        if (pn_flm.SelectedValue != "") s += " and p.sort like '" + SqlEsc(pn_flm.SelectedValue) + "%'";
        s += " order by p.id desc";
        ds2.ConnectionString = dc.Constr;
        ds2.SelectCommand = s;
        gv.AllowSorting = true;
        if (!IsPostBack) {
            cs.SetGridView(gv, ds2, "编号", 4);
            // '__' limits both lists to top-level ids, ordered by taxis then id, shown as "[id]
            // name".
            cs.SetDropList(pn_flm, "select id as code,'['+id+'] '+name as name from [posts_sorts] where id like '__' order by taxis,id");
            cs.SetDropList(e_flm, "select id as code,'['+id+'] '+name as name from [posts_sorts] where id like '__' order by taxis,id");
        }
    }
    #region Panel list
    protected void gv_DataBound(object sender, EventArgs e){
        if (!check) return;
        recordcount.Text = ((DataView)ds2.Select(DataSourceSelectArguments.Empty)).Count.ToString();
    }

    protected void pn_flm_SelectedIndexChanged(object sender, EventArgs e){
        if (pn_flm.SelectedValue != "")
            cs.SetDropList(pn_lm, "select id as code,name from [posts_sorts] where id like '" + SqlEsc(pn_flm.SelectedValue) + "__'");
        else pn_lm.Items.Clear();
        gv.DataBind();
    }
    protected void e_flm_SelectedIndexChanged(object sender, EventArgs e){
        if (e_flm.SelectedValue != "") {
            cs.SetDropList(e_lm, "select id as code,name from [posts_sorts] where id like '" + SqlEsc(e_flm.SelectedValue) + "__'");
            // The first entry's value becomes the parent id, so choosing it files the post under
            // the top level itself.
            e_lm.Items[0].Value = e_flm.SelectedValue;
        } else e_lm.Items.Clear();
    }
    protected void pn_sch_Click(object sender, EventArgs e){
        if (pn_lm.Items.Count > 0) {
            // FilterExpression narrows ds2's in-memory result; quotes are doubled for filter
            // literals, so a'b becomes a''b.
            ds2.FilterExpression = "[栏目] like '%" + pn_lm.SelectedItem.Text.Replace("'", "''") + "%' and [标题] like '%" + keyword.Text.Trim().Replace("'", "''") + "%'";
        } else ds2.FilterExpression = "[标题] like '%" + keyword.Text.Trim().Replace("'", "''") + "%'";
        gv.DataBind();
    }
    protected void gv_RowEditing(object sender, GridViewEditEventArgs e) {
        // Grid inline editing is cancelled; the row is selected and opened in the edit panel
        // instead.
        e.Cancel = true;
        gv.SelectedIndex = e.NewEditIndex;
        SetEditDiv(gv.DataKeys[e.NewEditIndex].Value.ToString());
    }
    protected void gv_RowDeleting(object sender, GridViewDeleteEventArgs e) {
        if (!check) return;
        e.Cancel = true;
        string id = e.Keys[0].ToString();
        // sort<>'00XX' leaves already-recycled posts untouched, so zero updated rows shows the
        // failure message.
        if (dc.Exc("update [posts] set sort='00XX' where sort<>'00XX' and id='" + SqlEsc(id) + "'")>0) {
            msg_panel.Text = "成功删除信息到回收站";
            Syslog.Save("Del","[ID] "+id);
            Com_Posts.Load();
            gv.DataBind();
        } else {
            msg_panel.Text = "信息删除失败 (回收站信息不可删除)";
        }
        dc.Close();
    }
    #endregion

    #region Panel edit
    protected void Insert_Click(object sender, EventArgs e) {
        // "0" marks a new post for saveinf.
        SetEditDiv("0");
    }
    protected void sm_save_Click(object sender, EventArgs e){
        saveinf();
    }
    protected void fileclear_Click(object sender, EventArgs e) {
        if (!check) return;
        FileExc fe = new FileExc();
        fe.DeleteFile(e_annexfile.Value);
        e_annexfile.Value = "";
        // The cleared annex list is written back to the post through saveinf.
        saveinf();
        msg_fileup.Text = "成功删除附件";        
    }

    protected void Back_Click(object sender, EventArgs e) {
        right_xxfb.Visible = true;
        right_edit.Visible = false;
        gv.DataBind();
    }
    #endregion

    /// <summary>
    /// 设置编辑框
    /// </summary>
    private void SetEditDiv(string id) {
        right_xxfb.Visible = false;
        right_edit.Visible = true;
        e_id.Value = id;
        Posts p = new Posts(id);
        if (p.state) {
            // The first two characters of sort give the top-level id.
            e_flm.SelectedValue = p.sort.Substring(0, 2);
            cs.SetDropList(e_lm, "select id as code,name from [posts_sorts] where id like '" + SqlEsc(e_flm.SelectedValue) + "__'", p.sort);
            e_lm.Items[0].Value = e_flm.SelectedValue;
            e_title.Text = p.title;
            e_contents.Text = p.content_TB;
            e_annexfile.Value = p.annex;
            FileExc fe = new FileExc();
            e_annexinf.Text = fe.FileListStr(e_annexfile.Value);
            sm_save.Text = "保存提交";
        } else {
            e_title.Text = "";
            e_contents.Text = "";
            e_annexfile.Value = "";
            e_annexinf.Text = "";
            sm_save.Text = "新增信息";
        }
    }

    /// <summary>
    /// 保存信息
    /// </summary>
    private void saveinf(){
        if (!check) return;
        // e_lm.Text is the selected value, so an empty child list is rejected.
        if (e_title.Text == "" || e_lm.Text == "") {
            msg_postinf.Text = "栏目、标题不能为空";
            return;
        }
        //显示附件
        FileExc fe = new FileExc();
        if (e_annex.PostedFile.ContentLength > 0) {
            if (fe.Upload(e_annex)) {
                // Ids are appended with a trailing comma, e.g. "a," then "a,b,".
                e_annexfile.Value += fe.FileID + ",";
                msg_fileup.Text = "成功上传文件";
            } else msg_fileup.Text = "文件上传失败，请重试";
        } else {
            // No file only sets a message; saving goes on.
            msg_fileup.Text = "请选择文件";
        }
        e_annexinf.Text = fe.FileListStr(e_annexfile.Value);
        //更新
        Posts p = new Posts(e_id.Value);
        p.title = e_title.Text;
        p.sort = e_lm.SelectedValue;
        p.writer = MySession.UserName;
        p.content_TB = e_contents.Text;
        p.annex = e_annexfile.Value;
        if (e_id.Value == "0") {
            if (p.Addnew()) {
                msg_postinf.Text = "新增信息成功，请返回";
                Syslog.Save("Add", "");
                Com_Posts.Load();
                // Disabled after adding, since e_id stays "0" and another save would add a new
                // post again.
                sm_save.Enabled = false;
            } else msg_postinf.Text = "新增信息失败，请重试！";
        } else {
            if (p.Update()) {
                msg_postinf.Text = "编辑信息成功，请返回";
                Syslog.Save("Edit", "[ID] " + e_id.Value);
                Com_Posts.Load();
            } else msg_postinf.Text = "编辑信息失败，请重试！";
        }
    }        

    private static string SqlEsc(string s) {
        // Same quote doubling as used for the other literals on this page.
        return s == null ? "" : s.Replace("'", "''");
    }
}
