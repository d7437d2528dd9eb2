/*
 * Searches the system log with filters for operation, page, IP, content text, a related user or
 * object, a date and a row limit, after a session key check. Page_Load rebuilds ds1's SQL from the
 * filter controls on each request and refreshes the record count. The databind handler shows the
 * list panel and binds gv1. Selecting a row shows that user's details and arms a link to their
 * detail page. sc_stat_Click switches to a second grid of daily login counts with their maximum,
 * minimum and average.
 */
namespace ASP {
    using System.Data.SqlClient;
    using System;
    using System.Web;
    using System.Web.Caching;
    using System.Web.DynamicData;
    using System.Web.Hosting;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Data;
    using System.Security.Cryptography;
    
    
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class opt_xtrz : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected global::System.Web.UI.WebControls.DropDownList thepage;
        
        protected global::System.Web.UI.WebControls.DropDownList st_records;
        
        protected global::System.Web.UI.WebControls.DropDownList operation;
        
        protected global::System.Web.UI.WebControls.TextBox thedate;
        
        protected global::System.Web.UI.WebControls.TextBox ip;
        
        protected global::System.Web.UI.WebControls.TextBox contents;
        
        protected global::System.Web.UI.WebControls.TextBox theobject;
        
        protected global::System.Web.UI.WebControls.LinkButton sc_submit;
        
        protected global::System.Web.UI.WebControls.Label msg_panel;
        
        protected global::System.Web.UI.WebControls.Label msg_userinf;
        
        protected global::System.Web.UI.WebControls.LinkButton sc_lookup;
        
        protected global::System.Web.UI.WebControls.LinkButton sc_stat;
        
        protected global::System.Web.UI.WebControls.GridView gv1;
        
        protected global::System.Web.UI.WebControls.SqlDataSource ds1;
        
        protected global::System.Web.UI.WebControls.Label recordcount;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_list;
        
        protected global::System.Web.UI.WebControls.GridView gv2;
        
        protected global::System.Web.UI.WebControls.SqlDataSource ds2;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_stat;
        
        private bool check;
        
        private ControlSetting ct = new ControlSetting();
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        private static string SqlText(string value) {
            return value == null ? "" : value.Replace("'", "''");
        }
        
        protected void Page_Load(object sender, EventArgs e) {
            check = MySession.CheckKey();
            if (!check) return;
            // Messages and the lookup link are cleared on each request, so they show only when a
            // handler sets them during the same request.
            msg_panel.Text = "";
            msg_userinf.Text = "";
            // The box is refilled whenever it is empty, so the date filter below applies on every
            // request unless the text fails to parse.
            if (thedate.Text == "") thedate.Text = DateTime.Now.ToShortDateString();
            sc_lookup.Visible = false;
            if (!IsPostBack) {
                // The object filter is preset from an earlier selection only when both
                // MySession.objs and MySession.objsel are non-empty.
                if (!string.IsNullOrEmpty(MySession.objs) && !string.IsNullOrEmpty(MySession.objsel)) theobject.Text = MySession.objsel;
                ct.SetDropList(operation, "select distinct operation as code,operation as name from [sys_logs] order by code");
                ct.SetDropList(thepage, "select distinct link as code,link as name from [sys_sorts] where link<>'' and not (link is NULL) order by link");
            }
            ds1.ConnectionString = Config.Constr;
            ds2.ConnectionString = Config.Constr;
            string sql = "select ";
            int top;
            // A selected value of "0", or one that does not parse, adds no TOP clause. The value
            // "100" gives "select top 100 id ...".
            if (st_records.SelectedValue != "0" && int.TryParse(st_records.SelectedValue, out top)) sql = sql + "top " + top;
            string obj = SqlText(theobject.Text);
            // Each text filter is a LIKE '%value%' substring match, so an empty control matches
            // every row. The object term matches when the text is empty, or equals theuser or
            // object exactly.
            sql = sql + " id as [编号],time as [时间],ip as [IP],operation as [操作],page as [页面],theuser as [用户],object as [对象],contents as [内容] from [sys_logs] where operation like '%"
                + SqlText(operation.SelectedValue) + "%' and page like '%"
                + SqlText(thepage.SelectedValue) + "%' and ip like '%"
                + SqlText(ip.Text) + "%' and contents like '%"
                + SqlText(contents.Text) + "%' and ('"
                + obj + "' = '' or theuser = '"
                + obj + "' or object = '"
                + obj + "')";
            if (thedate.Text != "") {
                try {
                    // If Convert.ToDateTime throws, the empty catch drops the date filter for this
                    // request.
                    DateTime day = Convert.ToDateTime(thedate.Text);
                    // For a parsed day D, BETWEEN includes both ends, so entries from D 00:00
                    // through D+1 00:00 match.
                    sql = sql + " and time between '" + day + "' and '" + day.AddDays(1d) + "'";
                } catch {
                }
            }
            sql += " order by id desc";
            ds1.SelectCommand = sql;
            // The keys are 编号 and 用户. gv1_rowselect reads Values[1], which is the 用户 column.
            if (!IsPostBack) ct.SetGridView(gv1, ds1, new string[] { "编号", "用户" }, 4);
            // The count runs the whole query again, independent of the grid's paging.
            recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
        }
        
        protected void databind(object sender, EventArgs e) {
            right_list.Visible = true;
            right_stat.Visible = false;
            gv1.DataBind();
        }
        
        protected void gv1_rowselect(object sender, GridViewSelectEventArgs e) {
            int userId = Convert.ToInt32(gv1.DataKeys[e.NewSelectedIndex].Values[1]);
            // An id of 0 or below leaves the info label empty and the lookup link hidden.
            if (userId > 0) {
                Userinf_Com user = new Userinf_Com(userId);
                msg_userinf.Text = "用户信息：" + user.username + " " + user.userkind + " " + user.xm + " " + user.yddh;
                sc_lookup.Visible = true;
                // Stored so that pages can preset the selected user; Page_Load here does so for
                // theobject.
                MySession.objsel = userId.ToString();
                // PostBackUrl makes the lookup button post straight to the detail page for this
                // user.
                sc_lookup.PostBackUrl = "~/opt_xx_xxhz.aspx?fid=7&uid=" + userId + "&key=" + MySession.Key;
            }
        }
        
        protected void sc_stat_Click(object sender, EventArgs e) {
            right_list.Visible = false;
            right_stat.Visible = true;
            // Groups 'Log' and 'Sso' entries by day, using CONVERT style 111 (yyyy/mm/dd), newest
            // first.
            ds2.SelectCommand = "SELECT CONVERT(varchar(10), time, 111) AS [日期], COUNT(*) AS [登录人数] FROM [sys_logs] WHERE ((operation = 'Log') or (operation = 'Sso')) GROUP BY CONVERT(varchar(10), time, 111) ORDER BY [日期] desc";
            ct.SetGridView(gv2, ds2, "日期", 4);
            gv2.AllowPaging = false;
            gv2.DataBind();
            recordcount.Text = ((DataView)ds2.Select(DataSourceSelectArguments.Empty)).Count.ToString();
            int max = 0;
            int min = 0;
            int avg = 0;
            foreach (GridViewRow row in gv2.Rows) {
                // The statistics are read from the rendered text of cell 1, the per-day count.
                int count = Convert.ToInt32(row.Cells[1].Text);
                if (count > max) max = count;
                // min starts at 0, meaning unset, so the first row's count always replaces it.
                // Counts 5, 3, 8 give max 8, min 3, and avg 16 / 3 = 5 by integer division.
                if (count < min || min == 0) min = count;
                avg += count;
            }
            // With no rows, the division is skipped and all three values stay 0.
            if (gv2.Rows.Count > 0) avg /= gv2.Rows.Count;
            msg_panel.Text = "Max:" + max + ", Min:" + min + ", Avg:" + avg + " ";
        }
    }
}
