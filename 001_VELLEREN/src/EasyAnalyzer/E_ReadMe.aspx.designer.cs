namespace VELLEREN.EasyAnalyzer
{
    public partial class ReadMe
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
