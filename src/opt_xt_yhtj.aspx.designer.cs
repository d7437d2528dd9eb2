public partial class opt_xt_yhtj {
    protected global::System.Web.UI.WebControls.Label sysmsg;
    protected global::System.Web.UI.WebControls.DropDownList add_roles;
    protected global::System.Web.UI.WebControls.DropDownList add_dw;
    protected global::System.Web.UI.WebControls.FileUpload e_file;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl gvhead;
    protected global::System.Web.UI.WebControls.TextBox add_users;
    protected global::System.Web.UI.WebControls.Button addusers;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl add_list;
    protected global::System.Web.UI.WebControls.GridView gv2;
    protected global::System.Web.UI.WebControls.Label rc2;
}
