public partial class opt_xt_yhgl {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_list;
    protected global::System.Web.UI.WebControls.DropDownList list_userkind;
    protected global::System.Web.UI.WebControls.DropDownList list_role;
    protected global::System.Web.UI.WebControls.DropDownList yx;
    protected global::System.Web.UI.WebControls.TextBox sc_bh;
    protected global::System.Web.UI.WebControls.TextBox sc_xm;
    protected global::System.Web.UI.WebControls.Label msg_panel;
    protected global::System.Web.UI.WebControls.GridView gv1;
    protected global::System.Web.UI.WebControls.SqlDataSource ds1;
    protected global::System.Web.UI.WebControls.Label recordcount;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_edit;
    protected global::System.Web.UI.WebControls.HiddenField usid;
    protected global::System.Web.UI.WebControls.Label msg_reg;
    protected global::System.Web.UI.WebControls.TextBox e_usname;
    protected global::System.Web.UI.WebControls.TextBox e_newpsw;
    protected global::System.Web.UI.WebControls.TextBox e_email;
    protected global::System.Web.UI.WebControls.TextBox e_yhbh;
    protected global::System.Web.UI.WebControls.DropDownList e_dwlx;
    protected global::System.Web.UI.WebControls.DropDownList e_ssdw;
    protected global::System.Web.UI.WebControls.DropDownList e_role;
}
