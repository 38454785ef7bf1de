namespace VELLEREN
{
    public partial class SendBug
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    }
}
