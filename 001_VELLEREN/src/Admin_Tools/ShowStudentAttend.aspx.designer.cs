namespace VELLEREN.Admin_Tools
{
    public partial class ShowStudentAttend
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxStudentID;

        protected global::System.Web.UI.WebControls.Button btnShow;

        protected global::System.Web.UI.WebControls.Label labState;

        protected global::System.Web.UI.WebControls.Table tabLD;

        protected global::System.Web.UI.WebControls.GridView gvStuClass;
    }
}
