namespace VELLEREN.Mobile.Class
{
    public partial class Attend
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::VELLEREN.Mobile.User_Col.col_ClassControlPanel col_ClassControlPanel1;
        protected global::System.Web.UI.WebControls.Label labDateAndTime;
        protected global::System.Web.UI.WebControls.Label labLessonType;
        protected global::System.Web.UI.WebControls.TextBox tbxSubject;
        protected global::System.Web.UI.WebControls.TextBox tbxCourseRemark;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.CheckBoxList cblStudents;
        protected global::System.Web.UI.WebControls.CheckBox cbxShowAll;
        protected global::System.Web.UI.WebControls.CheckBox cbxAll;
        protected global::System.Web.UI.WebControls.TextBox tbxLessons;
        protected global::System.Web.UI.WebControls.RadioButtonList rblAtStateID;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.Button btnExe;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.WebControls.HyperLink hlkWX;
        protected global::System.Web.UI.WebControls.HyperLink hlkSMS;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
