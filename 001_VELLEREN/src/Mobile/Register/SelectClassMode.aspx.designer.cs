namespace VELLEREN.Mobile.Register
{
    public partial class SelectClassMode
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlTable tabPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lab00;
        protected global::System.Web.UI.WebControls.LinkButton lbn00;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lab01;
        protected global::System.Web.UI.WebControls.LinkButton lbn01;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lab02;
        protected global::System.Web.UI.WebControls.LinkButton lbn02;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
