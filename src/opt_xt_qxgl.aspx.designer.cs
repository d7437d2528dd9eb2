public partial class opt_xt_qxgl {
    protected global::System.Web.UI.WebControls.DropDownList pn_roles;
    protected global::System.Web.UI.WebControls.DropDownList sel_ex;
    protected global::System.Web.UI.WebControls.Label msg_panel;
    protected global::System.Web.UI.WebControls.GridView gv1;
    protected global::System.Web.UI.WebControls.SqlDataSource ds1;
    protected global::System.Web.UI.WebControls.Label recordcount;
}
