public partial class opt_jx_zygl {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_list;
    protected global::System.Web.UI.WebControls.DropDownList pn_gldw;
    protected global::System.Web.UI.WebControls.DropDownList pn_lx;
    protected global::System.Web.UI.WebControls.Label msg_panel;
    protected global::System.Web.UI.WebControls.GridView gv1;
    protected global::System.Web.UI.WebControls.SqlDataSource ds1;
    protected global::System.Web.UI.WebControls.Label recordcount;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_edit;
    protected global::System.Web.UI.WebControls.HiddenField he_id;
    protected global::System.Web.UI.WebControls.HiddenField formtoken;
    protected global::System.Web.UI.WebControls.Label e_msg;
    protected global::System.Web.UI.WebControls.DropDownList e_gldw;
    protected global::System.Web.UI.WebControls.DropDownList e_type;
    protected global::System.Web.UI.WebControls.TextBox e_bh;
    protected global::System.Web.UI.WebControls.TextBox e_mc;
    protected global::System.Web.UI.WebControls.TextBox e_ksyrs;
    protected global::System.Web.UI.WebControls.TextBox e_szd;
    protected global::System.Web.UI.WebControls.TextBox e_kzqip;
    protected global::System.Web.UI.WebControls.CheckBox e_isopen;
}
