namespace VELLEREN.WeiXin
{
    public partial class Basic
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_ServerUrl;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_PayUrl;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_AutoLoginUrl;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_WebLoginUrl;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_AppID;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_AppSecret;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_Token;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_APIKey;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_MCH_ID;

        protected global::System.Web.UI.WebControls.Button btnReset;

        protected global::System.Web.UI.WebControls.FileUpload fudV;

        protected global::System.Web.UI.WebControls.Button btnUpV;

        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
