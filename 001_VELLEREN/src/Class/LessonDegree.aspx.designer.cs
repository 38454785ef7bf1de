namespace VELLEREN.Class
{
    public partial class LessonDegree
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.UserCol.Ann Ann1;
        protected global::System.Web.UI.WebControls.FormView fvClass;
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
        protected global::System.Web.UI.WebControls.DropDownList ddlLessons;
        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;
        protected global::VELLEREN.UserCol.Progress Progress1;
        protected global::System.Web.UI.WebControls.Button btnAutoAddLessonDegree;
        protected global::System.Web.UI.WebControls.Button btnAddOneLessonDegree;
        protected global::System.Web.UI.WebControls.Button btnClearLessonDegree;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton back;
    }
}
