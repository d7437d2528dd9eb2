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

    string thead = "控制器IP,资产编号,资源名称,资源类型,资源所在地";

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
            StringBuilder h1 = new StringBuilder();
            h1.AppendLine("<table style=\"width: 450px;\"><tr>");
            foreach (string s in thead.Split(','))
            {
                h1.Append("<th>" + s + "</th>");
            }
            h1.AppendLine("</tr></table>");
            gvhead.InnerHtml = h1.ToString();
        }
    }

    protected void upload_Click(object sender, EventArgs e)
    {
        if (!check) return;

        if (e_file.HasFile)
        {
            FileExc fl = new FileExc();
            fl.ChildFolder = "temp";
            if (fl.Upload(e_file))
            {
                DataSetFromFile ds = new DataSetFromFile();
                DataSet myds = ds.ReadExcel(fl.FilePath);

                try { fl.DeleteFile(fl.FileID); }
                catch {}

                if (myds.Tables.Count > 0)
                {
                    gv2.DataSource = myds.Tables[0];
                    gv2.DataBind();
                    sysmsg.Text = "数据缓存成功，请仔细检查后提交";
                }
                else
                    sysmsg.Text = "数据缓存失败，请重试";
                myds.Dispose();
            }
            else
                sysmsg.Text = "文件上传失败";
        }
        else if (string.IsNullOrEmpty(add_users.Text))
            sysmsg.Text = "请按要求选择导入文件或者输入数据列表";
        else
        {
            DataTable dt1 = new DataTable();
            foreach (string s in thead.Split(','))
            {
                dt1.Columns.Add(s);
            }
            foreach (string s1 in add_users.Text.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                string s = s1.Replace("\t", ",");
                try
                {
                    string[] dta = s.Split(',');
                    if (dta[0].Trim() != "") dt1.Rows.Add(dta);
                }
                catch
                {
                    sysmsg.Text = "部分行的数据不合规范，已被丢弃";
                }
            }
            gv2.DataSource = dt1;
            gv2.DataBind();
            if (sysmsg.Text == "")
                sysmsg.Text = "数据缓存成功，请仔细检查后提交";
        }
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

        SqlDataAdapter ada = new SqlDataAdapter(@"select id,gldw,type,bh,mc,ksyrs,szd,kzqip from [zy_list] where 1=2", Config.Constr);
        new SqlCommandBuilder(ada);
        DataTable dst = new DataTable();
        ada.Fill(dst);

        string ip = "";
        string bh = "";
        string mc = "";
        string lx = "";
        string szd = "";

        DataRow adar;

        foreach (GridViewRow z in gv2.Rows)
        {
            ip = Server.HtmlDecode(z.Cells[0].Text.Replace("&nbsp;", "")).Trim();
            bh = Server.HtmlDecode(z.Cells[1].Text.Replace("&nbsp;", "")).Trim();
            mc = Server.HtmlDecode(z.Cells[2].Text.Replace("&nbsp;", "")).Trim();
            lx = Server.HtmlDecode(z.Cells[3].Text.Replace("&nbsp;", "")).Trim();
            szd = Server.HtmlDecode(z.Cells[4].Text.Replace("&nbsp;", "")).Trim();

            if (bh != "" && ip != "")
            {
                adar = dst.NewRow();
                adar["gldw"] = "01";
                adar["type"] = lx;
                adar["bh"] = bh;
                adar["mc"] = mc;
                adar["ksyrs"] = 1;
                adar["szd"] = szd;
                adar["kzqip"] = ip;
                dst.Rows.Add(adar);
            }
        }
        int i=ada.Update(dst);
        dst.Dispose();
        ada.Dispose();
        sysmsg.Text = "新增 " + i + " 个资源";

        addusers.Enabled = false;
    }
}
