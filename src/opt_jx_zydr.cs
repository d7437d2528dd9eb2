/*
 * Bulk import of resource records into zy_list, in two steps. upload_Click fills gv2 from either
 * an uploaded Excel file or pasted text, with one row per line and fields split on tabs or commas
 * in thead order. It reveals the submit button when rows exist. addusers_Click reads the cells
 * back from gv2 and inserts them through a SqlDataAdapter. Every handler first needs the session
 * key check done in Page_Load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using System.Text;

public partial class opt_jx_zydr : System.Web.UI.Page
{
    ControlSetting ct = new ControlSetting();

    /// <summary>
    /// Defines the column order for the header and for pasted text: IP, asset number, name, type,
    /// location. addusers_Click reads cells by these positions.
    /// </summary>
    string thead = "控制器IP,资产编号,资源名称,资源类型,资源所在地";

    /// <summary>
    /// Set in Page_Load; click handlers run after load on a postback, so they see the value for the
    /// current request.
    /// </summary>
    private bool check;

    protected void Page_Load(object sender, EventArgs e)
    {
        check = MySession.CheckKey();
        if (!check) return;

        sysmsg.Text = "";

        if (!IsPostBack)
        {
            ct.SetGridView(gv2);
            gv2.AllowPaging = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<table style=\"width: 450px;\"><tr>");
            foreach (string s in thead.Split(','))
            {
                sb.Append("<th>" + s + "</th>");
            }
            sb.AppendLine("</tr></table>");
            // The header is rendered as a separate HTML table because gv2's own columns come from
            // whatever data is bound.
            gvhead.InnerHtml = sb.ToString();
        }
    }

    protected void upload_Click(object sender, EventArgs e)
    {
        if (!check) return;

        if (e_file.HasFile)
        {
            FileExc fe = new FileExc();
            fe.ChildFolder = "temp";
            if (fe.Upload(e_file))
            {
                DataSetFromFile dsf = new DataSetFromFile();
                DataSet ds = dsf.ReadExcel(fe.FilePath);

                // The uploaded file is deleted once it has been read, and any deletion failure is
                // ignored.
                try { fe.DeleteFile(fe.FileID); }
                catch {}

                if (ds.Tables.Count > 0)
                {
                    gv2.DataSource = ds.Tables[0];
                    gv2.DataBind();
                    sysmsg.Text = "数据缓存成功，请仔细检查后提交";
                }
                else
                    sysmsg.Text = "数据缓存失败，请重试";
                ds.Dispose();
            }
            else
                sysmsg.Text = "文件上传失败";
        }
        else if (string.IsNullOrEmpty(add_users.Text))
            sysmsg.Text = "请按要求选择导入文件或者输入数据列表";
        else
        {
            DataTable dt = new DataTable();
            foreach (string s in thead.Split(','))
            {
                dt.Columns.Add(s);
            }
            // Splitting on both CR and LN with empty entries removed turns CRLF line ends into
            // single breaks without producing blank rows.
            foreach (string s in add_users.Text.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                string ns = s.Replace("\t", ",");
                try
                {
                    string[] sa = ns.Split(',');
                    if (sa[0].Trim() != "") dt.Rows.Add(sa);
                }
                catch
                {
                    sysmsg.Text = "部分行的数据不合规范，已被丢弃";
                }
            }
            gv2.DataSource = dt;
            gv2.DataBind();
            if (sysmsg.Text == "")
                sysmsg.Text = "数据缓存成功，请仔细检查后提交";
        }
        // gv2 is never paged here, so its row count is the number of rows loaded.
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
        if (!check) return;

        // The where 1=2 clause returns no rows but loads the schema, which SqlCommandBuilder needs
        // to generate the INSERT that da.Update runs.
        SqlDataAdapter da = new SqlDataAdapter(@"select id,gldw,type,bh,mc,ksyrs,szd,kzqip from [zy_list] where 1=2", Config.Constr);
        new SqlCommandBuilder(da);
        DataTable dt = new DataTable();
        da.Fill(dt);

        string ip = "";
        string bh = "";
        string mc = "";
        string lx = "";
        string szd = "";

        DataRow row;

        foreach (GridViewRow gr in gv2.Rows)
        {
            // GridView HTML-encodes cell text and renders empty cells as &nbsp;, so both are
            // undone before trimming.
            ip = Server.HtmlDecode(gr.Cells[0].Text.Replace("&nbsp;", "")).Trim();
            bh = Server.HtmlDecode(gr.Cells[1].Text.Replace("&nbsp;", "")).Trim();
            mc = Server.HtmlDecode(gr.Cells[2].Text.Replace("&nbsp;", "")).Trim();
            lx = Server.HtmlDecode(gr.Cells[3].Text.Replace("&nbsp;", "")).Trim();
            szd = Server.HtmlDecode(gr.Cells[4].Text.Replace("&nbsp;", "")).Trim();

            // Rows without an IP or an asset number are skipped. gldw is fixed to "01" and ksyrs
            // to 1, and id is not set.
            if (bh != "" && ip != "")
            {
                row = dt.NewRow();
                row["gldw"] = "01";
                row["type"] = lx;
                row["bh"] = bh;
                row["mc"] = mc;
                row["ksyrs"] = 1;
                row["szd"] = szd;
                row["kzqip"] = ip;
                dt.Rows.Add(row);
            }
        }
        // rs is the number of rows the adapter inserted.
        int rs=da.Update(dt);
        dt.Dispose();
        da.Dispose();
        sysmsg.Text = "新增 " + rs + " 个资源";

        // Disabled after submitting; only a new upload that yields rows enables it again.
        addusers.Enabled = false;
    }
}
