namespace VELLEREN.Mobile
{
    public partial class Ann
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Repeater repAnns;
    }
}
