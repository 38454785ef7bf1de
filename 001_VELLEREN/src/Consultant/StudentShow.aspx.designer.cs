namespace VELLEREN.Consultant
{
    public partial class StudentShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.FormView fvStudent;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton Button1;
    }
}
