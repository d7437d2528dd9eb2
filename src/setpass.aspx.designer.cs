public partial class SetPass {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_getback;
    protected global::System.Web.UI.WebControls.TextBox gb_bh;
    protected global::System.Web.UI.WebControls.TextBox gb_xm;
    protected global::System.Web.UI.WebControls.TextBox gb_sfzh;
    protected global::System.Web.UI.WebControls.Label msg_getback;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_setpass;
    protected global::System.Web.UI.WebControls.Label username;
    protected global::System.Web.UI.WebControls.TextBox newpass;
    protected global::System.Web.UI.WebControls.TextBox newpass2;
    protected global::System.Web.UI.WebControls.TextBox mailname;
    protected global::System.Web.UI.WebControls.Label mailsite;
    protected global::System.Web.UI.WebControls.Label msg_setpass;
    protected global::System.Web.UI.WebControls.HiddenField key;
}
