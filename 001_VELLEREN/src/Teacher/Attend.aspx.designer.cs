namespace VELLEREN.Teacher
{
    public partial class Attend
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.ListBox lbxStudents;
        protected global::System.Web.UI.WebControls.CheckBox cbxAll;
        protected global::System.Web.UI.WebControls.Button btnSelectAll;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.Label labDateAndTime;
        protected global::System.Web.UI.WebControls.Label labLessonType;
        protected global::System.Web.UI.WebControls.TextBox tbxSubject;
        protected global::System.Web.UI.WebControls.TextBox tbxCourseRemark;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.HyperLink hlkSMS;
        protected global::System.Web.UI.WebControls.RadioButtonList rblAtStateID;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.Button btnExe;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnTop;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnChange;
    }
}
