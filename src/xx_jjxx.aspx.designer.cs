public partial class opt_xx_jjxx {
    protected global::System.Web.UI.WebControls.Label e_message;
    protected global::System.Web.UI.WebControls.Label bh;
    protected global::System.Web.UI.WebControls.TextBox xm;
    protected global::System.Web.UI.WebControls.DropDownList xb;
    protected global::System.Web.UI.WebControls.DropDownList mz;
    protected global::System.Web.UI.WebControls.TextBox email;
    protected global::System.Web.UI.WebControls.TextBox yddh;
}
