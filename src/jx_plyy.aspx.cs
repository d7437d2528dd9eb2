/*
 * Builds a batch of resource orders from an uploaded spreadsheet or from pasted text, shows them
 * in gv2 for checking, and then saves each row as an order. Page_Load fills the date list and
 * writes the header above the grid. upload_Click fills gv2 either from the first table read from
 * the file or from the parsed lines. Each bind triggers gv2_DataBound, which replaces the third
 * column with the zy_list id found for the first column. addusers_Click then reads the bound rows
 * and calls SaveOneOrder once per usable row. Every handler stops early when the session key check
 * fails.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

/// <summary>
/// 批量预约
/// </summary>
public partial class opt_jx_plyy : System.Web.UI.Page
{
    private SqlDatacns dc = new SqlDatacns();
    private SystemLogs sl = new SystemLogs();
    private ControlSetting cs = new ControlSetting();
    /// <summary>
    /// These names serve as both the HTML header cells and the column names of the table built from
    /// pasted text. Rows are later read by position 0, 1 and 2, so the order matters.
    /// </summary>
    private string thead = "设备编号,学号,系统编号";

    private bool check;
    protected void Page_Load(object sender, EventArgs e)
    {
        // The result is kept in a field so that the event handlers running later in the same
        // request reuse it.
        check = MySession.CheckKey();
        if (!check)
            return;
        e_msg.Text = "";
        if (!IsPostBack)
        {
            app_order yy = new app_order();
            yy.SetOrderDates(e_yydate, 7);
            if (Request.QueryString["date"] != null)
            {
                try
                {
                    // A date that is not in the list throws an exception, which is swallowed so
                    // that the default selection stays.
                    e_yydate.SelectedValue = Request.QueryString["date"];
                }
                catch
                { 
                }
            }

            cs.SetGridView(gv2);
            // Paging is off so that gv2.Rows holds every imported row, because addusers_Click
            // saves only the rows the grid holds.
            gv2.AllowPaging = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<table style=\"width: 450px;\"><tr>");
            foreach (string s in thead.Split(','))
                sb.Append("<th>" + s + "</th>");
            sb.AppendLine("</tr></table>");
            gvhead.InnerHtml = sb.ToString();
        }
    }

    protected void upload_Click(object sender, EventArgs e)
    {
        if (!check)
            return;
        if (e_file.HasFile)
        {
            FileExc fe = new FileExc();
            fe.ChildFolder = "temp";
            if (fe.Upload(e_file))
            {
                DataSetFromFile dsf = new DataSetFromFile();
                DataSet ds = dsf.ReadExcel(fe.FilePath);

                try
                {
                    // The temporary upload is removed once it has been read, and any failure to
                    // delete it is ignored.
                    fe.DeleteFile(fe.FileID);
                }
                catch
                {
                }

                if (ds.Tables.Count > 0)
                {
                    gv2.DataSource = ds.Tables[0];
                    gv2.DataBind();
                    e_msg.Text = "数据缓存成功，请仔细检查后提交";
                }
                else
                    e_msg.Text = "数据缓存失败，请重试";
                ds.Dispose();
            }
            else
                e_msg.Text = "文件上传失败";
        }
        else if (!string.IsNullOrEmpty(add_users.Text))
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            foreach (string s in thead.Split(','))
                dt.Columns.Add(s);
            // Splitting on each newline character with RemoveEmptyEntries makes CRLF line ends
            // yield no blank lines.
            foreach (string s in add_users.Text.Split(System.Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                // Tabs become commas, so lines pasted from a spreadsheet parse the same as comma
                // lines. The trailing comma adds an empty third field: "A01\t2020123" becomes
                // ["A01","2020123",""], which matches the three columns.
                string ss = s.Replace("\t", ",") + ",";
                try
                {
                    string[] arr = ss.Split(',');
                    // A line with one field throws on arr[1], and a line with more values than
                    // columns throws in Rows.Add. Both cases land in the catch and are dropped.
                    if (arr[0].Trim() != "" && arr[1].Trim() != "")
                        dt.Rows.Add(arr);
                }
                catch
                {
                    e_msg.Text = "部分行的数据不合规范，已被丢弃";
                }
            }

            gv2.DataSource = dt;
            gv2.DataBind();
            // The success text is set only if no discard message was written above.
            if (e_msg.Text == "")
                e_msg.Text = "数据缓存成功，请仔细检查后提交";
        }
        else
            e_msg.Text = "请按要求选择导入文件或者输入数据列表";
        // The submit controls appear only when at least one row was bound.
        rc2.Text = gv2.Rows.Count.ToString();
        if (gv2.Rows.Count > 0)
        {
            add_list.Visible = true;
            addusers.Visible = true;
            addusers.Enabled = true;
        }
    }
    protected void addusers_Click(object sender, EventArgs e)
    {
        if (!check)
            return;
        app_order yy = new app_order();
        int x = 0;//有效行数
        int au = 666666;//后台生成
        int zyid = 0;
        string uname = "";
        string date1 = cs.GetValue(e_yydate);
        string cols = cs.Get_ChecklistValues(e_yycols);
        foreach (GridViewRow r in gv2.Rows)
        {
            // Bound cells hold HTML-encoded text, and empty cells render as &nbsp;, so both are
            // undone before the check.
            uname = Server.HtmlDecode(r.Cells[1].Text.Replace("&nbsp;", "")).Trim();
            // Cells[2] holds the id written by gv2_DataBound, where 0 means the number was not
            // found. Such rows are skipped.
            int.TryParse(r.Cells[2].Text.Replace("&nbsp;", "").Trim(), out zyid);
            if (uname != "" && zyid != 0)
            {
                if (yy.SaveOneOrder(uname, date1, zyid, cols, au))
                    x++;
            }
        }
        e_msg.Text = "新增 " + x + " 个预约记录";
        // The button is disabled after one run so that the same batch is not submitted again by a
        // repeated click.
        addusers.Enabled = false;
    }
    protected void gv2_DataBound(object sender, EventArgs e)
    {
        if (!check)
            return;
        // All bh/id pairs are loaded once, and each grid row is then matched in memory.
        DataTable dt = dc.dt("select bh,id from [zy_list]");
        foreach (GridViewRow r in gv2.Rows)
        {
            // The first column is matched against bh, and the id of the first matching row is
            // used.
            DataRow[] dr = dt.Select("bh='" + r.Cells[0].Text.Trim() + "'");
            if (dr.Length > 0)
                r.Cells[2].Text =  dr[0][1].ToString();
            else
                r.Cells[2].Text = "0";
        }
    }
}
