namespace VELLEREN.weixin
{
    public partial class bindwx
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label labTitleName;

        protected global::System.Web.UI.WebControls.Panel Panel2;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divGZ;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSBind;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divBind;
    }
}
