public partial class Export {
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl head;
    protected global::System.Web.UI.WebControls.GridView gv1;
}
