namespace VELLEREN.Admin_Tools
{
    public partial class AttendPrice
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxStudentID;

        protected global::System.Web.UI.WebControls.Button btnShow;

        protected global::System.Web.UI.WebControls.Button btnRe;

        protected global::System.Web.UI.WebControls.Button btnAdjust;

        protected global::System.Web.UI.WebControls.GridView gdvStuClass;

        protected global::System.Web.UI.WebControls.Label labLessonPriceArray;

        protected global::System.Web.UI.WebControls.ListBox lbxLessonPriceArray;

        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
