namespace VELLEREN.Class
{
    public partial class LessonTime
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.UserCol.Ann Ann1;
        protected global::System.Web.UI.WebControls.Label labTimeRule;
        protected global::System.Web.UI.WebControls.DropDownList ddlWeek;
        protected global::System.Web.UI.WebControls.DropDownList ddlTimes;
        protected global::System.Web.UI.WebControls.DropDownList ddlGroupType;
        protected global::System.Web.UI.WebControls.DropDownList ddlTeacher;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected global::System.Web.UI.WebControls.DropDownList ddlAssistant;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode2;
        protected global::System.Web.UI.WebControls.DropDownList ddlClassroom;
        protected global::System.Web.UI.WebControls.TextBox tbxSubject;
        protected global::System.Web.UI.WebControls.Button btnAddTime;
        protected global::System.Web.UI.WebControls.GridView gvCycPeriodTime;
        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlLessons;
        protected global::VELLEREN.UserCol.Progress Progress1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ct;
        protected global::System.Web.UI.WebControls.Button btnAutoAddLessonTime;
        protected global::System.Web.UI.WebControls.Button btnAddOneLessonTime;
        protected global::System.Web.UI.WebControls.Button btnClearLessonTime;
        protected global::System.Web.UI.WebControls.Button btnClearAllLessonTime;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
