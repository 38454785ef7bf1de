namespace VELLEREN.Mobile.Student {

    public partial class SubAccount {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_StuHeader col_StuHeader1;
        protected global::System.Web.UI.WebControls.TextBox tbxUserName;
        protected global::System.Web.UI.WebControls.TextBox tbxPassword;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
    }
}
