namespace VELLEREN.Mobile.Student
{
    public partial class FoundClass
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl face;

        protected global::System.Web.UI.WebControls.Label labName;

        protected global::System.Web.UI.WebControls.Label labSchoolName;

        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;

        protected global::System.Web.UI.WebControls.DropDownList ddlCourseType;

        protected global::System.Web.UI.WebControls.DropDownList ddlCourse;

        protected global::System.Web.UI.WebControls.DropDownList ddlTeacher;

        protected global::System.Web.UI.WebControls.Button btnSelect;

        protected global::System.Web.UI.WebControls.Repeater repBlock;
    }
}
