namespace VELLEREN.Mobile.Class
{
    public partial class Class
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::VELLEREN.UserCol.ReportServer ReportServer1;
        protected global::VELLEREN.Mobile.User_Col.col_ClassControlPanel col_ClassControlPanel1;
        protected global::System.Web.UI.WebControls.FormView fvClassInfo;
        protected global::System.Web.UI.WebControls.Button btnEdit;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
