public partial class opt_jx_zxgl {
    protected global::System.Web.UI.WebControls.DropDownList pn_gldw;
    protected global::System.Web.UI.WebControls.DropDownList pn_yydate;
    protected global::System.Web.UI.WebControls.Label msg_panel;
    protected global::System.Web.UI.WebControls.GridView gv1;
    protected global::System.Web.UI.WebControls.SqlDataSource ds1;
    protected global::System.Web.UI.WebControls.Label recordcount;
}
