namespace VELLEREN.Register
{
    public partial class ClassList
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlCourseType;
        protected global::System.Web.UI.WebControls.DropDownList ddlCourse;
        protected global::System.Web.UI.WebControls.TextBox tbxClassID;
        protected global::System.Web.UI.WebControls.TextBox tbxClassName;
        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlClassType;
        protected global::System.Web.UI.WebControls.DropDownList ddlState;
        protected global::System.Web.UI.WebControls.DropDownList ddlTeacher;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected global::System.Web.UI.WebControls.Button btnSelect;
        protected global::System.Web.UI.WebControls.DropDownList ddlOrderMode;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
