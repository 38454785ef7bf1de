namespace VELLEREN.Mobile.Register
{
    public partial class AddStudent
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox tbxStudentID;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.Label labMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divStu;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Label labStudentName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divStuClass;
        protected global::System.Web.UI.WebControls.GridView gdvStuClass;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.WebControls.Button btnAddClass;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnBack;
    }
}
