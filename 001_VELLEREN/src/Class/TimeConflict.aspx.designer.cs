namespace VELLEREN.Class
{
    public partial class TimeConflict
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl yesc;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl noc;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
