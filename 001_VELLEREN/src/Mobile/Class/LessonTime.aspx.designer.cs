namespace VELLEREN.Mobile.Class
{
    public partial class LessonTime
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;

        protected global::VELLEREN.Mobile.User_Col.col_ClassControlPanel col_ClassControlPanel1;

        protected global::VELLEREN.UserCol.Ann Ann1;

        protected global::System.Web.UI.WebControls.FormView fvClass;

        protected global::VELLEREN.UserCol.Progress Progress1;

        protected global::System.Web.UI.WebControls.DropDownList ddlWeek;

        protected global::System.Web.UI.WebControls.DropDownList ddlGroupType;

        protected global::System.Web.UI.WebControls.DropDownList ddlTimes;

        protected global::System.Web.UI.WebControls.DropDownList ddlTeacher;

        protected global::System.Web.UI.WebControls.DropDownList ddlAssistant;

        protected global::System.Web.UI.WebControls.DropDownList ddlClassroom;

        protected global::System.Web.UI.WebControls.TextBox tbxSubject;

        protected global::System.Web.UI.WebControls.Button btnAddTime;

        protected global::System.Web.UI.WebControls.Button btnClear;

        protected global::System.Web.UI.WebControls.Repeater repSmallBlock;

        protected global::System.Web.UI.WebControls.DropDownList ddlLessons;

        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;

        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;

        protected global::System.Web.UI.WebControls.Button btnAutoAddLessonTime;

        protected global::System.Web.UI.WebControls.Button btnAddOneLessonTime;

        protected global::System.Web.UI.WebControls.HyperLink hlkAdd;

        protected global::System.Web.UI.WebControls.LinkButton lbnClear;

        protected global::System.Web.UI.WebControls.Repeater repBlock;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
