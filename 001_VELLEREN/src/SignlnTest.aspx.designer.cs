namespace VELLEREN
{
    public partial class SignlnTest
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
