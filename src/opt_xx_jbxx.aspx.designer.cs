public partial class opt_xx_jbxx {
    protected global::System.Web.UI.WebControls.Label e_message;
    protected global::System.Web.UI.WebControls.TextBox xm;
    protected global::System.Web.UI.WebControls.DropDownList xb;
    protected global::System.Web.UI.WebControls.DropDownList mz;
    protected global::System.Web.UI.WebControls.TextBox jg;
    protected global::System.Web.UI.WebControls.DropDownList zjlx;
    protected global::System.Web.UI.WebControls.TextBox sfzh;
    protected global::System.Web.UI.WebControls.TextBox csrq;
    protected global::System.Web.UI.WebControls.DropDownList zzmm;
    protected global::System.Web.UI.WebControls.TextBox email;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl msg_ssdz;
    protected global::System.Web.UI.WebControls.DropDownList xq;
    protected global::System.Web.UI.WebControls.TextBox yddh;
    protected global::System.Web.UI.WebControls.TextBox yddhs;
    protected global::System.Web.UI.WebControls.TextBox ss;
    protected global::System.Web.UI.WebControls.TextBox qq;
    protected global::System.Web.UI.WebControls.TextBox yjdz;
    protected global::System.Web.UI.WebControls.TextBox yzbm;
    protected global::System.Web.UI.WebControls.FileUpload picupload;
    protected global::System.Web.UI.WebControls.Label picmsg;
}
