namespace VELLEREN.Mobile.SMS {

    public partial class sys_SendEvent {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
    }
}
