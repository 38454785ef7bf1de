namespace VELLEREN.weixin
{
    public partial class remind_adds
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxAdds;

        protected global::System.Web.UI.WebControls.Button btnF;

        protected global::System.Web.UI.WebControls.Button btnAdd;

        protected global::System.Web.UI.WebControls.Label labMsg;
    }
}
