namespace VELLEREN.Mobile.Affairs
{
    public partial class PostOneClass
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::VELLEREN.Mobile.User_Col.col_StuControlPanel col_StuControlPanel1;
        protected global::VELLEREN.UserCol.Ann Ann1;
        protected global::System.Web.UI.HtmlControls.HtmlTable tabPost;
        protected global::System.Web.UI.WebControls.TextBox tbxClassID;
        protected global::System.Web.UI.WebControls.CheckBox cbxAutoID;
        protected global::System.Web.UI.WebControls.TextBox tbxClassName;
        protected global::System.Web.UI.WebControls.DropDownList ddlCourse;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode2;
        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlTeacher;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trHeadTeacher;
        protected global::System.Web.UI.WebControls.DropDownList ddlHeadTeacher;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode3;
        protected global::System.Web.UI.WebControls.TextBox tbxTimeRule;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlClassroom;
        protected global::System.Web.UI.WebControls.TextBox tbxLessonMinute;
        protected global::System.Web.UI.WebControls.TextBox tbxLessonCommission;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow c1;
        protected global::System.Web.UI.WebControls.Label labCustom1;
        protected global::System.Web.UI.WebControls.TextBox tbxCustom1;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow c2;
        protected global::System.Web.UI.WebControls.Label labCustom2;
        protected global::System.Web.UI.WebControls.TextBox tbxCustom2;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow c3;
        protected global::System.Web.UI.WebControls.Label labCustom3;
        protected global::System.Web.UI.WebControls.TextBox tbxCustom3;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow c4;
        protected global::System.Web.UI.WebControls.Label labCustom4;
        protected global::System.Web.UI.WebControls.TextBox tbxCustom4;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow c5;
        protected global::System.Web.UI.WebControls.Label labCustom5;
        protected global::System.Web.UI.WebControls.TextBox tbxCustom5;
        protected global::System.Web.UI.HtmlControls.HtmlTable tbSet;
        protected global::System.Web.UI.WebControls.DropDownList ddlAutoAbsent;
        protected global::System.Web.UI.WebControls.DropDownList ddlAbsentDepleteLesson;
        protected global::System.Web.UI.WebControls.DropDownList ddlLeaveDepleteLesson;
        protected global::System.Web.UI.WebControls.TextBox tbxUpStart;
        protected global::System.Web.UI.WebControls.TextBox tbxUpEndAndDownStart;
        protected global::System.Web.UI.WebControls.TextBox tbxDownEnd;
        protected global::System.Web.UI.WebControls.DropDownList ddlAutoAttendLD;
        protected global::System.Web.UI.WebControls.DropDownList ddlAutoAttendLessons;
        protected global::System.Web.UI.WebControls.TextBox tbxLessons;
        protected global::System.Web.UI.WebControls.TextBox tbxExpiryDate;
        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected global::System.Web.UI.WebControls.DropDownList ddlContinueReg;
        protected global::System.Web.UI.WebControls.DropDownList ddlPostSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        protected global::System.Web.UI.WebControls.CheckBox cbxSMS;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.UpdatePanel up;
        protected global::VELLEREN.UserCol.Dictionary Dictionary1;
    }
}
