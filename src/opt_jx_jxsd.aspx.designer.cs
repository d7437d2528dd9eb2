public partial class opt_jx_jxsd {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_list;
    protected global::System.Web.UI.WebControls.Label msg_panel;
    protected global::System.Web.UI.WebControls.GridView gv1;
    protected global::System.Web.UI.WebControls.SqlDataSource ds1;
    protected global::System.Web.UI.WebControls.Label recordcount;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_edit;
    protected global::System.Web.UI.WebControls.HiddenField he_xqdm;
    protected global::System.Web.UI.WebControls.Label e_msg;
    protected global::System.Web.UI.WebControls.TextBox e_xqdm;
    protected global::System.Web.UI.WebControls.TextBox e_xqmc;
    protected global::System.Web.UI.WebControls.TextBox e_weeks;
    protected global::System.Web.UI.WebControls.TextBox e_xksj_str;
    protected global::System.Web.UI.WebControls.TextBox e_xksj_end;
    protected global::System.Web.UI.WebControls.CheckBox e_iskkxq;
}
