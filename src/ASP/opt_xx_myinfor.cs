/*
 * Shows the signed-in user's profile, recent posts and reservation list, after a session key
 * check. The profile labels and posts are filled on the first request only. ds1's query is set on
 * every request and limited to orders whose username equals MySession.UserName. After each bind,
 * the count is refreshed and app_order.ReplaceCol is applied to column 4. Deletes go through
 * app_order.DeleteOneOrder instead of the data source.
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
    public class opt_xx_myinfor : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected global::System.Web.UI.WebControls.Label xx_usn;
        
        protected global::System.Web.UI.WebControls.Label xx_xm;
        
        protected global::System.Web.UI.WebControls.Label xx_tel;
        
        protected global::System.Web.UI.WebControls.Label xx_email;
        
        protected global::System.Web.UI.WebControls.Label xx_dw;
        
        protected global::System.Web.UI.WebControls.GridView gv1;
        
        protected global::System.Web.UI.WebControls.SqlDataSource ds1;
        
        protected global::System.Web.UI.WebControls.Label recordcount;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_list;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl post;
        
        private bool check;
        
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
        /// Doubles each single quote for use inside a quoted SQL literal; null becomes an empty
        /// string.
        /// </summary>
        private static string SqlText(string value) {
            return value == null ? "" : value.Replace("'", "''");
        }
        
        protected void Page_Load(object sender, EventArgs e) {
            check = MySession.CheckKey();
            if (!check) return;
            if (!IsPostBack) {
                Userinf_Com user = new Userinf_Com(MySession.UserID);
                xx_usn.Text = "用户：" + user.username;
                xx_xm.Text = "姓名：" + user.xm;
                xx_tel.Text = "电话：" + user.yddh;
                xx_email.Text = "邮箱：" + user.email;
                xx_dw.Text = "单位：" + user.yxmc;
                post.InnerHtml = Com_Posts.GetPostsString(5);
            }
            ds1.ConnectionString = Config.Constr;
            // Each order is joined to zy_list for its resource name. Rows are sorted by date,
            // newest first, with ties broken by id descending.
            ds1.SelectCommand = "select o.id as [编号], zytime as [日期], l.mc as [资源名称], yycols as [时间段], yycode as [预约授权码], signed as [签到标志], issh as [审核标志] from [zy_orders] o, [zy_list] l where o.zyid=l.id and o.username='" + SqlText(MySession.UserName) + "' order by o.zytime desc, o.id desc";
            if (!IsPostBack) {
                ControlSetting cs = new ControlSetting();
                // 编号 becomes the data key that gv1_RowDeleting reads as e.Keys[0].
                cs.SetGridView(gv1, ds1, "编号", 4);
            }
        }
        
        protected void gv1_DataBound(object sender, EventArgs e) {
            if (!check) return;
            // The count comes from a second Select on ds1, run after every bind.
            recordcount.Text = ((DataView)ds1.Select(DataSourceSelectArguments.Empty)).Count.ToString();
            app_order order = new app_order();
            order.ReplaceCol(gv1, 4);
        }
        
        protected void gv1_RowDeleting(object sender, GridViewDeleteEventArgs e) {
            if (!check) return;
            // Cancelling keeps ds1 from running a delete of its own. The order is removed only
            // through DeleteOneOrder, and the grid is rebound only when that call reports success.
            e.Cancel = true;
            app_order order = new app_order();
            if (order.DeleteOneOrder((int)e.Keys[0])) gv1.DataBind();
        }
    }
}
