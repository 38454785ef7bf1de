namespace VELLEREN.User
{
    public partial class AnnShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.FormView fvAnnInfo;
    }
}
