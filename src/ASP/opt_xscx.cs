/*
 * Lists student accounts filtered by a department dropdown and a name fragment, after a session
 * key check. Page_Load rebuilds the SQL text on every request from the current control values and
 * binds gv1 through ds1, so filters take effect on any postback. gv1_DataBound then reports the
 * total count. Selecting a row stores the user id in MySession.objsel and redirects to the detail
 * page. The export button hands the current SQL to Export.aspx through Session["tmpsql"].
 */
namespace ASP {
    using System.Data.SqlClient;
    using System;
    using System.Text;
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
    public class opt_xscx : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected global::System.Web.UI.WebControls.DropDownList sc_yx;
        
        protected global::System.Web.UI.WebControls.TextBox sc_value;
        
        protected global::System.Web.UI.WebControls.Button sc_submit;
        
        protected global::System.Web.UI.WebControls.Label sysmsg;
        
        protected global::System.Web.UI.WebControls.LinkButton export;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl stulist;
        
        protected global::System.Web.UI.WebControls.GridView gv1;
        
        protected global::System.Web.UI.WebControls.SqlDataSource ds1;
        
        protected global::System.Web.UI.WebControls.Label recordcount;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_list;
        
        private bool check;
        
        /// <summary>
        /// Session access key, emitted as a constant column in every result row.
        /// </summary>
        public string key;
        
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
        
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, so O'Neil
        /// becomes O''Neil. Null becomes an empty string.
        /// </summary>
        private static string SqlText(string value) {
            return value == null ? "" : value.Replace("'", "''");
        }
        
        protected void Page_Load(object sender, EventArgs e) {
            check = MySession.CheckKey();
            key = MySession.Key;
            if (!check) return;
            ControlSetting cs = new ControlSetting();
            if (!IsPostBack) cs.SetDropList(sc_yx, ComSqlStr.yx);
            // When MySession.IsXjdw is false, the dropdown is forced to MySession.UserDW on every
            // request, overriding any choice posted in the form.
            if (!MySession.IsXjdw) sc_yx.SelectedValue = MySession.UserDW;
            StringBuilder sql = new StringBuilder();
            // Only users with role 'stu' and yx other than '99' are listed. The inner join drops
            // users whose yx has no code_dw_yx row. The left join keeps users without a users_stu
            // row, with null detail columns.
            sql.Append("select u.id as [编号], y.name as [院系], u.username as [学号], s.xm as [姓名], s.xb as [性别], s.mz as [民族], s.yddh as [联系方式], '" + SqlText(key) + "' as [访问码] from [sys_users] u join [code_dw_yx] y on y.code=u.yx left join [users_stu] s on u.id=s.id where u.roles='stu' and u.yx<>'99'");
            // An empty selected value applies no department filter.
            if (sc_yx.SelectedValue != "") sql.Append(" and u.yx='" + SqlText(sc_yx.SelectedValue) + "'");
            // The name search is a substring match: a fragment matches any xm containing it.
            if (sc_value.Text != "") sql.Append(" and (s.xm like '%" + SqlText(sc_value.Text) + "%')");
            ds1.ConnectionString = Config.Constr;
            ds1.SelectCommand = sql.ToString();
            // Grid setup runs once. DataKeyNames makes 编号 the key that RowSelect reads.
            if (!IsPostBack) {
                cs.SetGridView(gv1);
                gv1.AutoGenerateColumns = false;
                gv1.DataKeyNames = new string[] { "编号" };
            }
            dataload();
        }
        
        protected void gv1_DataBound(object sender, EventArgs e) {
            if (!check) return;
            recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
        }
        
        private void dataload() {
            stulist.Visible = false;
            gv1.Visible = true;
            gv1.DataBind();
        }
        
        protected void RowSelect(object sender, GridViewSelectEventArgs e) {
            // The key value is the 编号 column, which holds the sys_users id.
            string id = gv1.DataKeys[e.NewSelectedIndex].Value.ToString();
            MySession.objsel = id;
            Response.Redirect("~/opt_xx_xxhz.aspx?fid=7&uid=" + id + "&key=" + MySession.Key);
        }
        
        protected void export_Click(object sender, EventArgs e) {
            // The export page receives the SQL exactly as Page_Load built it for this request,
            // filters included.
            Session["tmpsql"] = ds1.SelectCommand;
            Response.Redirect("~/Export.aspx?key=" + MySession.Key);
        }
    }
}
