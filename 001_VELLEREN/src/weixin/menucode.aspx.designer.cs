namespace VELLEREN.weixin
{
    public partial class menucode
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxCode;

        protected global::System.Web.UI.WebControls.Button btnAutoMenu;

        protected global::System.Web.UI.WebControls.Button btnPost;
    }
}
