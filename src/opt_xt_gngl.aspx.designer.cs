public partial class opt_xt_gngl {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_list;
    protected global::System.Web.UI.WebControls.DropDownList pn_lm;
    protected global::System.Web.UI.WebControls.Label msg_panel;
    protected global::System.Web.UI.WebControls.GridView gv1;
    protected global::System.Web.UI.WebControls.SqlDataSource ds1;
    protected global::System.Web.UI.WebControls.Label recordcount;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_edit;
    protected global::System.Web.UI.WebControls.HiddenField lmid;
    protected global::System.Web.UI.WebControls.Label sysmsg;
    protected global::System.Web.UI.WebControls.TextBox lmtitle;
    protected global::System.Web.UI.WebControls.DropDownList lmfid;
    protected global::System.Web.UI.WebControls.TextBox lmtaxis;
    protected global::System.Web.UI.WebControls.TextBox lmlink;
    protected global::System.Web.UI.WebControls.TextBox lmbody;
    protected global::System.Web.UI.WebControls.CheckBoxList lmroles;
    protected global::System.Web.UI.WebControls.TextBox lmspuser;
    protected global::System.Web.UI.WebControls.Button pn_pre;
    protected global::System.Web.UI.WebControls.Button pn_next;
}
