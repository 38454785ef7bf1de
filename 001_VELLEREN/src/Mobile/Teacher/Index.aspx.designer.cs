namespace VELLEREN.Mobile.Teacher
{
    public partial class Index
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
    }
}
