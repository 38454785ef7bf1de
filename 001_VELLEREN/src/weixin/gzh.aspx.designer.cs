namespace VELLEREN.weixin
{
    public partial class gzh
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label labTitleName;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divGZ;

        protected global::System.Web.UI.HtmlControls.HtmlImage img2;
    }
}
