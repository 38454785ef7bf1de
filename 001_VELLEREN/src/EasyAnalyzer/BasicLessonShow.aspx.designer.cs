namespace VELLEREN.EasyAnalyzer
    {
    public partial class BasicLessonShow
        {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label labTeacherName;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlClassType;
        protected global::System.Web.UI.WebControls.DropDownList ddlLessonType;
        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;
        protected global::System.Web.UI.WebControls.Button btnWeek;
        protected global::System.Web.UI.WebControls.Button btnMonth;
        protected global::System.Web.UI.WebControls.Button btnYear;
        protected global::System.Web.UI.WebControls.Button btnPrevMonth;
        protected global::System.Web.UI.WebControls.Button btnNextMonth;
        protected global::System.Web.UI.WebControls.DropDownList ddlDetailsType;
        protected global::System.Web.UI.WebControls.CheckBoxList cblColumn;
        protected global::System.Web.UI.WebControls.Button btnAcc;
        protected global::System.Web.UI.WebControls.Button btnExportExcel;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        }
    }
