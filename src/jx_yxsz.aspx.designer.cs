public partial class opt_yxsz {
    protected global::System.Web.UI.WebControls.Panel right_list;
    protected global::System.Web.UI.WebControls.DropDownList pn_type;
    protected global::System.Web.UI.WebControls.DropDownList pn_fid;
    protected global::System.Web.UI.WebControls.Label msg_panel;
    protected global::System.Web.UI.WebControls.GridView gv1;
    protected global::System.Web.UI.WebControls.SqlDataSource ds1;
    protected global::System.Web.UI.WebControls.Label recordcount;
    protected global::System.Web.UI.WebControls.Panel right_edit;
    protected global::System.Web.UI.WebControls.CheckBox e_isnew;
    protected global::System.Web.UI.WebControls.Label e_msg;
    protected global::System.Web.UI.WebControls.TextBox e_code;
    protected global::System.Web.UI.WebControls.TextBox e_name;
    protected global::System.Web.UI.WebControls.DropDownList e_type;
    protected global::System.Web.UI.WebControls.TextBox e_fid;
}
