namespace VELLEREN.Mobile.Student
{
    public partial class LessonTable
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl face;
        protected global::System.Web.UI.WebControls.Label labName;
        protected global::System.Web.UI.WebControls.Label labSchoolName;
        protected global::System.Web.UI.WebControls.Label labMonth;
        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected global::System.Web.UI.WebControls.Button btnShow;
        protected global::System.Web.UI.WebControls.HyperLink hlkShow;
        protected global::System.Web.UI.WebControls.Button btnUp;
        protected global::System.Web.UI.WebControls.HyperLink hlkUp;
        protected global::System.Web.UI.WebControls.Button btnDown;
        protected global::System.Web.UI.WebControls.HyperLink hlkDown;
        protected global::System.Web.UI.WebControls.Literal litContent;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
