namespace VELLEREN.Mobile
{
    public partial class Error
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label labMessage;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnSendBUG;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnBack;
    }
}
