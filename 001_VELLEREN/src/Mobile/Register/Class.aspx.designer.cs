namespace VELLEREN.Mobile.Register
{
    public partial class Class
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.FormView fvClassInfo;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
    }
}
