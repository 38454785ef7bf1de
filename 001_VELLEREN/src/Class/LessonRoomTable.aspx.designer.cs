namespace VELLEREN.Class
{
    public partial class LessonRoomTable
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;

        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;

        protected global::System.Web.UI.WebControls.Button btnShow;

        protected global::System.Web.UI.WebControls.Button btnUp;

        protected global::System.Web.UI.WebControls.Button btnDown;

        protected global::System.Web.UI.WebControls.Button btnExportExcel;

        protected global::System.Web.UI.WebControls.DropDownList ddlWeekStart;

        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
