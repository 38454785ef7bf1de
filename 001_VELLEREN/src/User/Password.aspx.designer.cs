namespace VELLEREN.User
{
    public partial class Password
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::System.Web.UI.WebControls.TextBox tbxUserName;

        protected global::System.Web.UI.WebControls.DropDownList userface;

        protected global::System.Web.UI.WebControls.Label imgFace;

        protected global::System.Web.UI.WebControls.TextBox tbxOldPassword;

        protected global::System.Web.UI.WebControls.TextBox tbxPassword;

        protected global::System.Web.UI.WebControls.TextBox tbxPassword2;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.WebControls.Label labMsg;
    }
}
