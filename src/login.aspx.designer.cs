public partial class login {
    protected global::System.Web.UI.WebControls.Label msg_sysinf;
    protected global::System.Web.UI.WebControls.Label msg_unitinf;
    protected global::System.Web.UI.WebControls.TextBox log_username;
    protected global::System.Web.UI.WebControls.TextBox log_password;
    protected global::System.Web.UI.WebControls.Button logon;
    protected global::System.Web.UI.WebControls.Label msg_logon;
}
