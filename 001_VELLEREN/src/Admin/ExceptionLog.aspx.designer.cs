namespace VELLEREN.Admin
{
    public partial class ExceptionLog
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
