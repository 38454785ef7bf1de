namespace VELLEREN.Admin
{
    public partial class AnnList
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.WebControls.Button btnClear;
    }
}
