namespace VELLEREN.Mobile.SMS {

    public partial class sys_Account {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::System.Web.UI.WebControls.Label labAccount;
        protected global::System.Web.UI.WebControls.Label labAmount;
        protected global::System.Web.UI.WebControls.Label labSendState;
        protected global::System.Web.UI.WebControls.TextBox tbxSendMsg;
        protected global::System.Web.UI.WebControls.Label labReceiveState;
        protected global::System.Web.UI.WebControls.TextBox tbxReceiveMsg;
    }
}
