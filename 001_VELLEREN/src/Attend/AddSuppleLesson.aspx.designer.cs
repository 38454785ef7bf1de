namespace VELLEREN.Attend
{
    public partial class AddSuppleLesson
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label labClassName;

        protected global::System.Web.UI.WebControls.Label labClassMsg;

        protected global::System.Web.UI.WebControls.TextBox tbxStudentID;

        protected global::System.Web.UI.WebControls.Button btnSearch;

        protected global::System.Web.UI.WebControls.Label labMsg;

        protected global::System.Web.UI.WebControls.GridView gvStudents;

        protected global::System.Web.UI.WebControls.Label labStudentName;

        protected global::System.Web.UI.WebControls.RadioButtonList rblStuType;

        protected global::System.Web.UI.WebControls.DropDownList ddlStuCourse;

        protected global::System.Web.UI.WebControls.TextBox tbxLessons;

        protected global::System.Web.UI.WebControls.TextBox tbxUnitPrice;

        protected global::System.Web.UI.WebControls.TextBox tbxExpiryDate;

        protected global::System.Web.UI.WebControls.CheckBox cbxAttend;

        protected global::System.Web.UI.WebControls.Button btnPost;
    }
}
