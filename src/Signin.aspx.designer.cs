public partial class Signin {
    protected global::System.Web.UI.WebControls.Label msg_sysinf;
    protected global::System.Web.UI.WebControls.Label msg_unitinf;
    protected global::System.Web.UI.WebControls.Label e_macid;
    protected global::System.Web.UI.WebControls.Label e_macname;
    protected global::System.Web.UI.WebControls.Label e_ordername;
    protected global::System.Web.UI.WebControls.TextBox e_signcode;
    protected global::System.Web.UI.WebControls.Label msg_logon;
}
