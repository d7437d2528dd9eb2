/*
 * Exports the result of a query kept in session under tmpsql, either as an on-page grid or as an
 * Excel workbook. Page_Load first requires a valid session key and a userkind of "sir"; on failure
 * it writes a message into head and stops. With a title request value the query binds unpaged to
 * gv1; otherwise a template workbook is copied to a per-user temp file, filled through OLE DB, and
 * the browser is redirected to it.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Data.OleDb;

public partial class Export : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!MySession.CheckKey())
        {
            head.InnerText = "验证码错误，本操作已被记录，请通过合法途径访问！";
            return;
        }
        Stuinf us = new Stuinf();
        if (us.userkind != "sir")
        {
            head.InnerText = "权限检查未通过，本操作已被记录，请通过合法途径访问！";
            return;
        }

        if (Session["tmpsql"] != null)
        {
            string sql = Session["tmpsql"].ToString();
            // Logging happens before the branch, so both the grid view and the file export are
            // recorded as "Exp".
            SystemLogs log = new SystemLogs(); log.Save("Exp");

            if (Request["title"] != null)
            {
                head.InnerText = Request["title"].ToString();
                ControlSetting ct = new ControlSetting();
                ct.SetGridView(gv1, sql, "");
                gv1.AllowPaging = false;
                gv1.DataBind();
                return;
            }

            string xlstempfile = Server.MapPath("~/templates/template.xls");
            // The file is named after the user ID, so each new export by the same user overwrites
            // the previous file; File.Copy is called with overwrite true for this reason.
            string webpath = "~/upfiles/" + Config.RandUpFolder + "/temp/" + MySession.UserID + ".xls";
            string tmpfile = Server.MapPath(webpath);

            if (File.Exists(xlstempfile) && xlstempfile.Contains(".xls"))
            {
                // If the folder already exists, CreateDirectory does nothing; any failure is
                // swallowed here and surfaces at File.Copy instead.
                try { Directory.CreateDirectory(Server.MapPath("~/upfiles/" + Config.RandUpFolder + "/temp/")); }
                catch { }

                File.Copy(xlstempfile, tmpfile, true);
                if (File.Exists(tmpfile))
                {
                    SqlDatacns conf = new SqlDatacns();
                    DataTable dt1 = conf.ds(sql).Tables[0];
                    OleDbConnection conn = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + tmpfile + ";Extended Properties='Excel 12.0;HDR=YES'");
                    conn.Open();
                    OleDbCommand olecmd = new OleDbCommand();
                    StringBuilder strsql = new StringBuilder();
                    int i = 0;

                    olecmd.Connection = conn;

                    // Sheet layout is a leading int serial column, then one column per result
                    // column, typed money only for a column named exactly 金额 and ntext otherwise.
                    strsql.Append("create table [tmp] ([序号] int, ");
                    foreach (DataColumn c in dt1.Columns)
                        if (c.ColumnName == "金额")
                            strsql.Append("[" + c.ColumnName + "] money null, ");
                        else
                            strsql.Append("[" + c.ColumnName + "] ntext null, ");
                    // Strips the trailing ", " left by the loop, so "...[a] ntext null, " becomes
                    // "...[a] ntext null" before ")" is appended.
                    strsql.Remove(strsql.ToString().LastIndexOf(", "), 2);
                    strsql.Append(")");
                    olecmd.CommandText = strsql.ToString();
                    olecmd.ExecuteNonQuery();

                    foreach (DataRow dr in dt1.Rows)
                    {
                        i++;
                        strsql.Clear();
                        // Inserts target [tmp$], the sheet form of the table created above; i
                        // numbers the rows from 1.
                        strsql.Append("insert into [tmp$] values ('" + i + "', ");
                        // Every value is written as quoted text: values whose string form is True
                        // or False become 是 or 否, other values have their single quotes doubled,
                        // and DBNull becomes ''.
                        foreach (object c in dr.ItemArray)
                            if (c.ToString() == "True") strsql.Append("'是', ");
                            else if (c.ToString() == "False") strsql.Append("'否', ");
                            else strsql.Append("'" + c.ToString().Replace("'", "''") + "', ");
                        strsql.Remove(strsql.ToString().LastIndexOf(", "), 2);
                        strsql.Append(")");
                        olecmd.CommandText = strsql.ToString();
                        olecmd.ExecuteNonQuery();
                    }
                    conn.Close(); conn.Dispose();

                    Response.Redirect(webpath);
                }
            }
        }
    }
}
