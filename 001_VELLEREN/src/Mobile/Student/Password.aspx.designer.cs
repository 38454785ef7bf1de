namespace VELLEREN.Mobile.Student
{
    public partial class Password
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.Label labStudentName;
        protected global::System.Web.UI.WebControls.Label labStudentID;
        protected global::System.Web.UI.WebControls.TextBox tbxOldPassword;
        protected global::System.Web.UI.WebControls.TextBox tbxPassword;
        protected global::System.Web.UI.WebControls.TextBox tbxPassword2;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.WebControls.Label labMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divBinds;
        protected global::System.Web.UI.WebControls.Repeater repBinds;
    }
}
