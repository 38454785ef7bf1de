namespace VELLEREN.Attend
{
    public partial class StuSignIn
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;

        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;

        protected global::System.Web.UI.WebControls.TextBox tbxSignInID;

        protected global::System.Web.UI.WebControls.TextBox tbxStudentID;

        protected global::System.Web.UI.WebControls.TextBox tbxStudentName;

        protected global::System.Web.UI.WebControls.DropDownList ddlAtStateID;

        protected global::System.Web.UI.WebControls.DropDownList ddlLessonState;

        protected global::System.Web.UI.WebControls.Button btnSelect;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
