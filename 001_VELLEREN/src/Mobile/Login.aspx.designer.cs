namespace VELLEREN.Mobile
{
    public partial class Login
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxUserName;

        protected global::System.Web.UI.WebControls.TextBox tbxPassword;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow validateNum;

        protected global::VELLEREN.UserCol.ValidateCode ValidateCode1;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.WebControls.HyperLink hlkReg;

        protected global::System.Web.UI.WebControls.HiddenField hfdLoginType;

        protected global::System.Web.UI.WebControls.Button lbnPC;
    }
}
