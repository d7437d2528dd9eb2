/*
 * Fills the home page's post panel with the HTML string returned by Com_Posts.GetPostsString,
 * asking it with the argument 5.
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
    using System.Security.Cryptography;
    
    
    [System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class _Default : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl post;
        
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
            // The post list is built only on the first request. Postbacks skip the call and do not
            // query posts again.
            if (!IsPostBack) post.InnerHtml = Com_Posts.GetPostsString(5);
        }
    }
}
