namespace VELLEREN.Mobile.User_Col
{
    public partial class col_StuHeader
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Link1;
    }
}
