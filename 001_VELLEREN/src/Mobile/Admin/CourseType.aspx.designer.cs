namespace VELLEREN.Mobile.Admin
{
    public partial class CourseType
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;

        protected global::System.Web.UI.WebControls.TextBox tbxCourseTypeName;

        protected global::System.Web.UI.WebControls.Button btnAdd;

        protected global::System.Web.UI.WebControls.Repeater repBlock;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
