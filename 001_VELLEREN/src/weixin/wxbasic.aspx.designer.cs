namespace VELLEREN.weixin
{
    public partial class basic
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.DropDownList ddlWX;

        protected global::System.Web.UI.WebControls.HyperLink hlkHelp;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr11;

        protected global::System.Web.UI.WebControls.Image imgTwoCode;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr2;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_AppID;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr3;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_AppSecret;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr4;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_Token;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr5;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_APIKey;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr6;

        protected global::System.Web.UI.WebControls.TextBox tbxWX_MCH_ID;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr7;

        protected global::System.Web.UI.WebControls.Image imgAWM;

        protected global::System.Web.UI.WebControls.FileUpload fudQYM;

        protected global::System.Web.UI.WebControls.Button btnUpQYM;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr8;

        protected global::System.Web.UI.WebControls.TextBox tbxAWMRmark;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow tr9;

        protected global::System.Web.UI.WebControls.FileUpload fudV;

        protected global::System.Web.UI.WebControls.Button btnUpV;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Button btnReset;
    }
}
