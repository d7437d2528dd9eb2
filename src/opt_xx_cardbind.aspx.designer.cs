public partial class opt_xx_cardbind {
    protected global::System.Web.UI.WebControls.Label e_cardno;
    protected global::System.Web.UI.WebControls.Label e_username;
    protected global::System.Web.UI.WebControls.Label e_msg;
}
