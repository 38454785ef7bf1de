namespace VELLEREN.weixin
{
    public partial class signIn_readme
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.HyperLink hlkUrl;
    }
}
