namespace VELLEREN.Mobile.SMS {

    public partial class sys_SmsReceive {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::System.Web.UI.WebControls.Button btnDownSMS;
        protected global::System.Web.UI.WebControls.Label labMsg;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.WebControls.Button btnClear;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
