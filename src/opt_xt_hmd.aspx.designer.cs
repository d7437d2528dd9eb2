public partial class opt_xt_hmd {
    protected global::System.Web.UI.WebControls.Label pn_msg;
    protected global::System.Web.UI.WebControls.GridView gv1;
    protected global::System.Web.UI.WebControls.SqlDataSource ds1;
    protected global::System.Web.UI.WebControls.Label recordcount;
}
