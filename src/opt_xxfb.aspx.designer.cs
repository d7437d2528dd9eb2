public partial class opt_xxfb {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_xxfb;
    protected global::System.Web.UI.WebControls.DropDownList pn_flm;
    protected global::System.Web.UI.WebControls.DropDownList pn_lm;
    protected global::System.Web.UI.WebControls.TextBox keyword;
    protected global::System.Web.UI.WebControls.Label msg_panel;
    protected global::System.Web.UI.WebControls.GridView gv;
    protected global::System.Web.UI.WebControls.SqlDataSource ds;
    protected global::System.Web.UI.WebControls.SqlDataSource ds2;
    protected global::System.Web.UI.WebControls.Label recordcount;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl right_edit;
    protected global::System.Web.UI.WebControls.HiddenField e_id;
    protected global::System.Web.UI.WebControls.HiddenField e_annexfile;
    protected global::System.Web.UI.WebControls.Label msg_postinf;
    protected global::System.Web.UI.WebControls.DropDownList e_flm;
    protected global::System.Web.UI.WebControls.DropDownList e_lm;
    protected global::System.Web.UI.WebControls.TextBox e_title;
    protected global::System.Web.UI.WebControls.TextBox e_contents;
    protected global::System.Web.UI.WebControls.FileUpload e_annex;
    protected global::System.Web.UI.WebControls.Label e_annexinf;
    protected global::System.Web.UI.WebControls.Label msg_fileup;
    protected global::System.Web.UI.WebControls.Button sm_save;
}
