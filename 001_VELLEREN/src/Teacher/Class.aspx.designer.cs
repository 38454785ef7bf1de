namespace VELLEREN.Teacher
{
    public partial class Class
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.FormView fvClassInfo;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton Button1;
        protected global::VELLEREN.UserCol.ReportServer ReportServer1;
    }
}
