public partial class MasterPage {
    protected global::System.Web.UI.WebControls.Label msg_sysinf;
    protected global::System.Web.UI.WebControls.Label msg_unitinf;
    protected global::System.Web.UI.WebControls.LinkButton myinf;
    protected global::System.Web.UI.WebControls.LinkButton login;
    protected global::System.Web.UI.WebControls.LinkButton logout;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl defaultdiv;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl leftdiv;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl rightdiv;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_h;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl nav;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl cph_r_expand;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl cph_right;
    protected global::System.Web.UI.WebControls.Label SysErrMsg;
}
