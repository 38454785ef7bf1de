namespace VELLEREN.Affairs
{
    public partial class StuClassShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.FormView fvStuClassInfo;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
