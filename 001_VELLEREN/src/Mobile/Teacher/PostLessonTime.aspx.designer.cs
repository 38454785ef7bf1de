namespace VELLEREN.Mobile.Teacher
{
    public partial class PostLessonTime
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::VELLEREN.Mobile.User_Col.col_ClassControlPanel col_ClassControlPanel1;
        protected global::System.Web.UI.WebControls.TextBox tbxSubject;
        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlPeriodTime;
        protected global::System.Web.UI.WebControls.TextBox tbxLessons;
        protected global::System.Web.UI.WebControls.Label labM;
        protected global::System.Web.UI.WebControls.RadioButtonList rblLessonType;
        protected global::VELLEREN.UserCol.ExtraLessons ExtraLessons1;
        protected global::System.Web.UI.WebControls.DropDownList ddlTeacher;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected global::System.Web.UI.WebControls.DropDownList ddlAssistant;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode2;
        protected global::System.Web.UI.WebControls.DropDownList ddlClassroom;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
