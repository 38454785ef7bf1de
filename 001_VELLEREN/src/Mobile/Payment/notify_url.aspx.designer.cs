namespace VELLEREN.Mobile.Payment
{
    public partial class Notify_Url
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
