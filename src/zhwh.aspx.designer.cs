public partial class opt_zhwh {
    protected global::System.Web.UI.WebControls.Label msg_Edit;
    protected global::System.Web.UI.WebControls.Label userinf;
    protected global::System.Web.UI.WebControls.TextBox psw_old;
    protected global::System.Web.UI.WebControls.TextBox psw_new;
    protected global::System.Web.UI.WebControls.TextBox email;
}
