namespace VELLEREN.EasyAnalyzer
{
    public partial class SearchItems
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TreeView TreeView1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl _mt_sub_right;
    }
}
