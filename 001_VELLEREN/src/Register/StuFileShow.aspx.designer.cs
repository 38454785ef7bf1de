namespace VELLEREN.Register
{
    public partial class StuFileShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
