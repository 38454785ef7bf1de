namespace VELLEREN.Mobile.Admin
{
    public partial class Course
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;

        protected global::VELLEREN.UserCol.Ann Ann1;

        protected global::System.Web.UI.WebControls.DropDownList ddlCourseType;

        protected global::System.Web.UI.WebControls.TextBox tbxCourseName;

        protected global::System.Web.UI.WebControls.DropDownList ddlUnit;

        protected global::System.Web.UI.WebControls.Label labUnitPrice;

        protected global::System.Web.UI.WebControls.TextBox tbxUnitPrice;

        protected global::System.Web.UI.WebControls.TextBox tbxLessonMinute;

        protected global::System.Web.UI.WebControls.Button btnAdd;

        protected global::System.Web.UI.WebControls.Repeater repBlock;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
