namespace VELLEREN.Teacher
{
    public partial class Leave
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.TextBox tbxSignInID;
        protected global::System.Web.UI.WebControls.TextBox tbxStudentID;
        protected global::System.Web.UI.WebControls.TextBox tbxStudentName;
        protected global::System.Web.UI.WebControls.Button btnSelect;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
