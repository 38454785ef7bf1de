namespace VELLEREN.Mobile.Student
{
    public partial class PostLeave
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm FormPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl face;
        protected global::System.Web.UI.WebControls.Label labName;
        protected global::System.Web.UI.WebControls.Label labSchoolName;
        protected global::System.Web.UI.WebControls.DropDownList ddlStuClass;
        protected global::System.Web.UI.WebControls.DropDownList ddlUsers;
        protected global::System.Web.UI.WebControls.DropDownList ddlLessonTime;
        protected global::System.Web.UI.WebControls.TextBox tbxContent;
        protected global::System.Web.UI.WebControls.Button btnGoto;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
