namespace VELLEREN.Mobile.Student
{
    public partial class Exit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label labMessage;
    }
}
