/*
 * Creates accounts in two steps. upload_Click fills gv2 either from the first table of an uploaded
 * spreadsheet or from pasted lines split into the thead columns. It then hides each row whose
 * first cell is blank or whose username already exists in [sys_users], and shows the count of rows
 * left. addusers_Click reads only the visible rows, hashes their passwords and inserts them into
 * sys_users in one batch. New ids continue from max(id), and role and unit values come from the
 * two drop-down lists.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

public partial class opt_xt_yhtj : System.Web.UI.Page {
    ControlSetting ct = new ControlSetting();
    /// <summary>
    /// Column order for the header and the pasted-data table: cell 0 is the username, cell 1 the
    /// password, and cells 2 and 3 are stored as xm and xb.
    /// </summary>
    string thead = "用户编号,初始密码,姓名,性别";
    bool check;

    protected void Page_Load(object sender, EventArgs e) {
        check = MySession.CheckKey();
        if (!check) return;
        sysmsg.Text = "";
        if (!IsPostBack) {
            // "stu" is the preselected role.
            ct.SetDropList(add_roles, "select code,name from [code_role]", "stu");
            ct.SetDropList(add_dw, ComSqlStr.yx, "");
            ct.SetGridView(gv2);
            // Paging is off so gv2.Rows holds every row; both the existence check and
            // addusers_Click loop over gv2.Rows only.
            gv2.AllowPaging = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<table style=\"width: 450px;\"><tr>");
            foreach (string s in thead.Split(',')) {
                sb.Append("<th>" + s + "</th>");
            }
            sb.AppendLine("</tr></table>");
            // The header is drawn as a separate HTML table above the grid.
            gvhead.InnerHtml = sb.ToString();
        }
    }
   
    protected void upload_Click(object sender, EventArgs e) {
        if (!check) return;
        if (e_file.HasFile) {
            FileExc fe = new FileExc();
            fe.ChildFolder = "temp";
            if (fe.Upload(e_file)) {
                DataSetFromFile dsf = new DataSetFromFile();
                DataSet ds = dsf.ReadExcel(fe.FilePath);
                try {
                    // The temp file is no longer needed once read; a failed delete is ignored so
                    // it does not stop the import.
                    fe.DeleteFile(fe.FileID);
                } catch { }
                if (ds.Tables.Count > 0) {
                    gv2.DataSource = ds.Tables[0];
                    gv2.DataBind();
                    sysmsg.Text = "数据缓存成功，请仔细检查后提交";
                } else {
                    sysmsg.Text = "数据缓存失败，请重试";
                }
                ds.Dispose();
            } else {
                sysmsg.Text = "文件上传失败";
            }
        } else {
            if (string.IsNullOrEmpty(add_users.Text)) {
                sysmsg.Text = "请按要求选择导入文件或者输入数据列表";
            } else {
                DataTable dt = new DataTable();
                foreach (string s in thead.Split(',')) { dt.Columns.Add(s); }
                // Splitting on both newline characters with RemoveEmptyEntries drops the empty
                // piece between \r and \n. Tabs become commas, so rows copied from a spreadsheet
                // such as "s01\t123\tLi\tM" give four fields.
                foreach (string s in add_users.Text.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries)) {
                    string ns = s.Replace("\t", ",");
                    try {
                        string[] sa = ns.Split(',');
                        // A line with more than four fields makes Rows.Add throw, and that line is
                        // dropped with a message. A line with a blank first field is skipped
                        // silently.
                        if (sa[0].Trim() != "") dt.Rows.Add(sa);
                    } catch { sysmsg.Text = "部分行的数据不合规范，已被丢弃"; }
                }
                gv2.DataSource = dt;
                gv2.DataBind();
                // The success text is set only if no line was dropped; Page_Load cleared sysmsg.
                if (sysmsg.Text == "") sysmsg.Text = "数据缓存成功，请仔细检查后提交";
            }
        }        
        if (gv2.Rows.Count > 0) {
            int cvs = 0;
            StringBuilder usexists = new StringBuilder();
            SqlConnection sqlcon = new SqlConnection(Config.Constr);
            sqlcon.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = sqlcon;
            foreach (GridViewRow gr in gv2.Rows) {
                // Grid cell text is HTML-encoded and an empty cell shows "&nbsp;", so that is
                // stripped before decoding.
                string username = Server.HtmlDecode(gr.Cells[0].Text.Replace("&nbsp;", "")).Trim();
                if (username == "") {
                    gr.Visible = false;
                    cvs++;
                } else {
                    // One open connection and command serve every row, and the parameters are
                    // cleared each time.
                    cmd.CommandText = "select count(*) from [sys_users] where username=@username";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@username", username);
                    if ((int)cmd.ExecuteScalar() > 0) {
                        usexists.Append(username + ", ");
                        gr.Visible = false;
                        cvs++;
                    }
                }
            }
            cmd.Dispose();
            sqlcon.Close();
            sqlcon.Dispose();
            if (usexists.Length > 0) sysmsg.Text += "<br />以下用户已存在，数据被忽略：<br />" + usexists.ToString();
            // cvs counts hidden rows; for example, 10 rows with 2 blank and 3 existing shows 5.
            rc2.Text = (gv2.Rows.Count - cvs).ToString();
            add_list.Visible = true;
            addusers.Visible = true;
            addusers.Enabled = true;
        }
    }
    protected void addusers_Click(object sender, EventArgs e) {
        if (!check) return;
        //获取默认信息
        SqlDatacns dc = new SqlDatacns();
        //角色
        string roles = add_roles.SelectedValue;
        //部门
        string yx = dc.Scl("select f_id from [code_role] where code='" + (roles ?? "").Replace("'", "''") + "'").ToString();
        string subyx = add_dw.SelectedValue;
        string bh = subyx;
        if (roles == "") roles = "stu";
        if (yx == "") yx = "stu";
        // bh equals subyx unless the unit is "00", which maps to "0000".
        if (subyx == "00") bh = "0000";
        StrCoding md5 = new StrCoding();
        // Default hash, used when the password cell is empty or contains &nbsp;, a bracket (ASCII
        // or full-width) or a hyphen.
        string pwstr = md5.get_MD5Str("123456");
        string username = "";
        string userpw = ""; string xm = "";
        string xb = "";
        //当前数据库中最大的ID值
        int nid = (int)dc.Scl("select max(id) from sys_users");
        // "where 1=2" loads only the schema. SqlCommandBuilder then builds the insert that
        // da.Update runs for each added row.
        SqlDataAdapter da = new SqlDataAdapter("select id,username,password,email,active,userkind,roles,yx,subyx,bh,xm,xb from [sys_users] where 1=2", Config.Constr);
        SqlCommandBuilder sqlCB = new SqlCommandBuilder(da);
        DataTable dt = new DataTable();
        da.Fill(dt);
        foreach (GridViewRow gr in gv2.Rows) {
            username = Server.HtmlDecode(gr.Cells[0].Text.Replace("&nbsp;", "")).Trim();
            if (gr.Visible && username != "") {
                nid++;
                userpw = gr.Cells[1].Text.Trim();
                if (userpw == "" || userpw.Contains("&nbsp;") || userpw.Contains("(") || userpw.Contains("（") || userpw.Contains("-") ) {
                    userpw = pwstr;
                } else {
                    // The password is decoded and lowercased before hashing.
                    userpw = md5.get_MD5Str(Server.HtmlDecode(userpw).ToLower());
                }
                xm = Server.HtmlDecode(gr.Cells[2].Text.Replace("&nbsp;", "")).Trim();
                xb = Server.HtmlDecode(gr.Cells[3].Text.Replace("&nbsp;", "")).Trim();
                // Values are placed by column position: userkind gets yx, yx gets subyx, subyx
                // gets bh, and bh gets the username.
                object[] odt = {nid, username, userpw, "", true, yx, roles, subyx, bh, username, xm, xb};
                dt.Rows.Add(odt);
            }
        }
        int rs = da.Update(dt);
        dt.Dispose();
        da.Dispose();
        sysmsg.Text = "新增 " + rs + " 个账号";
        // Disabled so the same batch is not inserted twice.
        addusers.Enabled = false;
    }
}
