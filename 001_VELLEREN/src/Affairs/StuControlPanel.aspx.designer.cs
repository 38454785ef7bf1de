namespace VELLEREN.Affairs
{
    public partial class StuControlPanel
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
