/*
 * Maintains the function entries in sys_sorts with s_id=1. A dropdown of top-level entries chooses
 * which parent's children the grid lists, ordered by taxis. Row commands move an entry's taxis,
 * and edit or add open a panel that editsort fills from Sortinf. Previous and next step through
 * the grid rows, and save writes back through Sortinf and then reloads Com_Navigation.
 * gv1_DataBound marks entries whose .aspx link has no file, and find_Click matches page files in
 * the folder against stored links.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;

public partial class opt_xt_gngl : System.Web.UI.Page
{
    private bool check;
    private ControlSetting ct = new ControlSetting();
    /// <summary>
    /// Lists top-level entries (f_id=0) as code and name pairs. It fills both the filter dropdown
    /// and the parent dropdown in the edit panel.
    /// </summary>
    private string sql_flm = "select id as code, title as name from sys_sorts where s_id=1 and f_id=0 order by taxis";

    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        if (false == check) return;
        if (false == IsPostBack) ct.SetDropList(pn_lm, sql_flm);

        // With no parent selected, "0" makes the grid list the top-level entries themselves.
        string flm = "0";
        if (pn_lm.SelectedValue != "") flm = pn_lm.SelectedValue;

        ds1.ConnectionString = Config.Constr;
        // The empty 查缺 column is filled in gv1_DataBound with "X" when a link's page file is
        // missing.
        ds1.SelectCommand = "select taxis as [序号],id as [编号],title as [名称],f_id as [上级],link as [页面],roles as [权限],'' as [查缺] from sys_sorts where s_id=1 and f_id = @flm order by f_id,taxis,id";
        // Page_Load runs on every request, so the collection is cleared before flm is added again.
        ds1.SelectParameters.Clear();
        ds1.SelectParameters.Add("flm", flm);

        if (false == IsPostBack) {
            ct.SetGridView(gv1, ds1, "编号", 4);
        }
    }

    protected void pn_lm_SelectedIndexChanged(object sender, EventArgs e)
    {
        gv1.DataBind();
        right_edit.Visible = false;
        right_list.Visible = true;
    }
    
    protected void gv1_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (false == check) return;
        try {
            SqlDatacns dc = new SqlDatacns();
            if (e.CommandName == "Up")
            {
                // CommandArgument is the row index into DataKeys. Lowering taxis moves the entry
                // earlier, because the grid sorts by taxis; equal taxis values then order by id.
                // Any exception is swallowed by the empty catch.
                dc.Exc("update sys_sorts set taxis=taxis-1 where id='" + gv1.DataKeys[Convert.ToInt32(e.CommandArgument)].Value + "'");
                gv1.DataBind();
            }
            if (e.CommandName == "Down")
            {
                dc.Exc("update sys_sorts set taxis=taxis+1 where id='" + gv1.DataKeys[Convert.ToInt32(e.CommandArgument)].Value + "'");
                gv1.DataBind();
            }
        }
        catch {}
    }

    protected void gv1_RowEditing(object sender, GridViewEditEventArgs e)
    {
        // The grid's in-place edit is cancelled. The row is selected instead, so previous and next
        // can step from it, and the row is shown in the edit panel.
        e.Cancel = true;
        gv1.SelectedIndex = e.NewEditIndex;
        try {
            editsort((int)gv1.DataKeys[e.NewEditIndex].Value);
        }
        catch {}
    }

    protected void add_Click(object sender, EventArgs e)
    {
        // Opens the panel for id 0; clk_save_Click treats an lmid of 0 as a new entry. The parent
        // is preset to the current filter, and the catch ignores a value that is not in the list.
        editsort(0);
        try {
            lmfid.SelectedValue = pn_lm.SelectedValue;
        }
        catch {}
    }

    protected void pn_pre_Click(object sender, EventArgs e)
    {
        pn_next.Enabled = true;
        // At the first row the button is disabled and nothing is loaded; for example, with
        // SelectedIndex 0 the selection stays at 0.
        if (gv1.SelectedIndex > 0)
            gv1.SelectedIndex = gv1.SelectedIndex - 1;
        else
        { pn_pre.Enabled = false; return; }
        try {
            editsort((int)gv1.DataKeys[gv1.SelectedIndex].Value);
        }
        catch {}
    }
    
    protected void pn_next_Click(object sender, EventArgs e)
    {
        pn_pre.Enabled = true;
        // Rows.Count-1 is the last row on the current page, so stepping stops there and the next
        // button is disabled.
        if (gv1.SelectedIndex < (gv1.Rows.Count-1))
            gv1.SelectedIndex = gv1.SelectedIndex + 1;
        else
        { pn_next.Enabled = false; return; }
        try {
            editsort((int)gv1.DataKeys[gv1.SelectedIndex].Value);
        }
        catch {}
    }

    protected void Back_Click(object sender, EventArgs e)
    {
        gv1.DataBind();
        right_list.Visible = true;
        right_edit.Visible = false;
    }

    private void editsort(int sortid)
    {
        if (false == check) return;
        // Both step buttons are re-enabled each time an entry is loaded, and a click at either end
        // disables them again.
        pn_pre.Enabled = true;
        pn_next.Enabled = true;
        sysmsg.Text = "";
        right_list.Visible = false;
        right_edit.Visible = true;
        Sortinf sort = new Sortinf(sortid);
        lmid.Value = sort.sid.ToString();
        lmtitle.Text = sort.title;
        lmbody.Text = sort.body;
        ct.SetDropList(lmfid,sql_flm,sort.fid.ToString());
        lmtaxis.Text = sort.taxis.ToString();
        // The role checklist is filled from code_role, with the codes in sort.roles checked.
        ct.SetCheckList(lmroles, "select code,name from code_role order by f_id,taxis", sort.roles);
        lmspuser.Text = sort.spuserlist;
        lmlink.Text = sort.link;
    }
    
    protected void clk_save_Click(object sender, EventArgs e)
    {
        if (false == check) return;
        // lmid holds the entry id, and 0 means a new entry. An empty title keeps the stored title,
        // while an empty parent or order becomes 0. Order text that is not numeric makes
        // Convert.ToInt32 throw.
        int sortid = Convert.ToInt32(lmid.Value);
        Sortinf sort = new Sortinf(sortid);
        if (lmtitle.Text != "") sort.title = lmtitle.Text;
        if (lmfid.SelectedValue != "") sort.fid = Convert.ToInt32(lmfid.SelectedValue);
        else sort.fid = 0;
        if (lmtaxis.Text != "") sort.taxis = Convert.ToInt32(lmtaxis.Text);
        else sort.taxis = 0;
        sort.body = lmbody.Text;
        sort.roles = ct.Get_ChecklistValues(lmroles);
        sort.spuserlist = lmspuser.Text;
        sort.link = lmlink.Text;
        if (0 == sortid) {
            sort.sysid = 1;
            if (false != sort.Addnew()) {
                sysmsg.Text = "新增栏目信息成功";
                // The navigation is reloaded only after a successful write, so saved changes show
                // in it.
                Com_Navigation.Load();
            }
            else sysmsg.Text = "新增栏目信息失败，请重试！";
        } else {
            if (false != sort.Update()) {
                sysmsg.Text = "栏目信息更新成功";
                Com_Navigation.Load();
            }
            else sysmsg.Text = "栏目信息更新失败，请重试！";
        }
    }

    protected void gv1_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        if (false == check) return;
        // The grid's own delete is cancelled and Sortinf.Delete does the work instead. A false
        // result shows a failure message, and an exception selects the row.
        e.Cancel = true;
        int sortid = (int)gv1.DataKeys[e.RowIndex].Value;
        try {
            Sortinf sort = new Sortinf(sortid);
            if (false != sort.Delete()) {
                msg_panel.Text = "删除成功" + sortid;
                gv1.DataBind();
            }
            else msg_panel.Text = "删除失败(也许有下挂栏目)，请重试" + sortid;
        }
        catch {
            gv1.SelectedIndex = e.RowIndex;
            msg_panel.Text = "删除出错，请重试" + sortid;
        }
    }

    protected void gv1_DataBound(object sender, EventArgs e)
    {
        if (false == check) return;
        recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
        foreach (GridViewRow row in gv1.Rows) {
            // Only links containing ".aspx" are checked, lowercased and mapped to a server path; a
            // missing file marks the row's cell 9 with "X".
            string link = row.Cells[7].Text.ToLower();
            if (link.Contains(".aspx"))
                if (false == File.Exists(Server.MapPath(link))) row.Cells[9].Text = "X";
        }
    }

    protected void find_Click(object sender, EventArgs e)
    {
        if (false == check) return;
        SqlDataAdapter da = new SqlDataAdapter("select id,link from [sys_sorts]", Config.Constr);
        // The builder generates the update command that da.Update uses later, based on the id and
        // link columns of this select.
        SqlCommandBuilder builder = new SqlCommandBuilder(da);
        DataTable dt = new DataTable();
        da.Fill(dt);
        StringBuilder buf = new StringBuilder();
        // Server.MapPath("") gives this page's folder, so only page files beside it are scanned.
        foreach (string f in Directory.GetFiles(Server.MapPath(""))) {
            string filename = Path.GetFileName(f);
            string extension = Path.GetExtension(f);
            if (extension == ".aspx" && filename != "opt_empty.aspx" && filename != "opt_default.aspx")
                if (filename.Contains("opt_") || filename.Contains("rpt_")) {
                // 检查并修改以不敏感的栏位寻址的功能连结
                string possibleLink = filename.Substring(0, 3) + filename.Substring(filename.LastIndexOf("_"));
                if (filename != possibleLink) {
                    DataRow[] col = dt.Select("link ='" + possibleLink + "'");
                    foreach (DataRow row in col) row["link"] = filename;
                }
                // Files that no row links to, after the renaming, are listed as new function
                // pages.
                if (dt.Select("link ='" + filename + "'").Length <= 0) {
                    buf.Append(filename + ", ");
                }
            }
        }
        if (buf.ToString()!="") msg_panel.Text = "新功能文件："+buf.ToString(); else msg_panel.Text = "未发现新功能";
        // Writes the renamed links back, and the number of changed rows is added to the message.
        int result = da.Update(dt);
        if (result > 0) {
            msg_panel.Text += "【自动更新 " + result + " 功能页】";
            gv1.DataBind();
        }
    }
}
