/*
 * Shows the announcements page in one of two modes, chosen by the query string. When "pid" is
 * present, only the contents panel is shown. It holds Posts.ShowPostContents output for a positive
 * id, or an error text otherwise. Without "pid", only the list panel is shown, filled by
 * Posts.ShowPostsList for the category in "fid". Each request toggles both panels, so exactly one
 * is visible.
 */
namespace ASP {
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
    public class ShowContent : global::System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_show_list;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_show_contents;
        
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl M_right;
        
        public string HtmlString_SortTitle = "";
        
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
            this.Page.Title = Config.SiteName + " 公告资讯";
            Posts posts = new Posts();
            // "pid" takes precedence, so "fid" is ignored whenever both are given.
            if (Request.QueryString["pid"] != null) {
                right_show_list.Visible = false;
                right_show_contents.Visible = true;
                int pid = 0;
                // TryParse leaves pid at 0 for input such as "abc", and that falls through to the
                // error text, as do "0" and negative values.
                int.TryParse(Request.QueryString["pid"], out pid);
                if (pid > 0) {
                    right_show_contents.InnerHtml = posts.ShowPostContents(pid);
                    return;
                }
                right_show_contents.InnerHtml = "访问参数有误";
                return;
            }
            string fid = "";
            if (Request.QueryString["fid"] != null) {
                fid = Request.QueryString["fid"];
                // fid is cut to its first four characters, so "0102xy" becomes "0102". An absent
                // fid stays an empty string and is passed on as such.
                if (fid.Length > 4) fid = fid.Substring(0, 4);
            }
            right_show_list.Visible = true;
            right_show_contents.Visible = false;
            right_show_list.InnerHtml = posts.ShowPostsList(fid, "", 5, 50);
        }
    }
}
