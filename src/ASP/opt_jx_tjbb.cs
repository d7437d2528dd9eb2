/*
 * Shows statistics in the single grid gv1 in two forms, after a session key check. def builds an
 * in-memory table with three row counts (users, equipment, reservations) and binds it directly.
 * sc_stat_Click instead points the SqlDataSource ds1 at a per-day login count query and binds
 * through it. Both paths write the number of displayed rows into recordcount. The check field is
 * set in Page_Load and read by both click handlers, which the page lifecycle runs after Page_Load.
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
    public class opt_jx_tjbb : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected global::System.Web.UI.WebControls.LinkButton sc_def;
        
        protected global::System.Web.UI.WebControls.LinkButton sc_stat;
        
        protected global::System.Web.UI.WebControls.Label msg_panel;
        
        protected global::System.Web.UI.WebControls.GridView gv1;
        
        protected global::System.Web.UI.WebControls.SqlDataSource ds1;
        
        protected global::System.Web.UI.WebControls.Label recordcount;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_list;
        
        /// <summary>
        /// Result of MySession.CheckKey for this request. When false, each handler returns without
        /// touching the grid.
        /// </summary>
        private bool check;
        
        private ControlSetting cs = new ControlSetting();
        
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
        
        protected void Page_Load(object sender, EventArgs e) {
            check = MySession.CheckKey();
            if (!check) return;
            if (!IsPostBack) def();
        }
        
        protected void sc_def_Click(object sender, EventArgs e) {
            if (!check) return;
            def();
        }
        
        private void def() {
            SqlDatacns db = new SqlDatacns();
            DataTable table = new DataTable();
            table.Columns.Add("统计项");
            table.Columns.Add("数据");
            table.Rows.Add(new object[] { "用户数", db.Scl("select count(*) from [sys_users]") });
            table.Rows.Add(new object[] { "设备数", db.Scl("select count(*) from [zy_list]") });
            table.Rows.Add(new object[] { "预约数", db.Scl("select count(*) from [zy_orders]") });
            // Any DataSourceID is cleared first, because a GridView refuses to bind with both
            // DataSourceID and DataSource set.
            gv1.DataSourceID = null;
            gv1.DataKeyNames = null;
            gv1.DataSource = table;
            gv1.DataBind();
            // This is always 3 here, one per statistic row.
            recordcount.Text = table.Rows.Count.ToString();
        }
        
        protected void sc_stat_Click(object sender, EventArgs e) {
            if (!check) return;
            // CONVERT style 111 formats the timestamp as yyyy/mm/dd. All rows whose operation is
            // 'Log' or 'Sso' on one day therefore group into one row, newest day first.
            ds1.SelectCommand = "SELECT CONVERT(varchar(10), time, 111) AS [日期], COUNT(*) AS [登录人数] FROM [sys_logs] WHERE ((operation = 'Log') or (operation = 'Sso')) GROUP BY CONVERT(varchar(10), time, 111) ORDER BY [日期] desc";
            cs.SetGridView(gv1, ds1, "日期", 4);
            // Paging is switched off after SetGridView so that every day appears on one page.
            gv1.AllowPaging = false;
            gv1.DataBind();
            // The count comes from a separate Select on ds1, which runs the query again rather
            // than reading the grid's rows.
            recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
        }
    }
}
