namespace VELLEREN.weixin
{
    public partial class readme
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
