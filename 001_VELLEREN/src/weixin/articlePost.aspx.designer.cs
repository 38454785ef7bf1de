namespace VELLEREN.weixin
{
    public partial class articlePost
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxArticleName;

        protected global::System.Web.UI.WebControls.TextBox tbxImage1;

        protected global::System.Web.UI.WebControls.DropDownList ddlAction;

        protected global::System.Web.UI.WebControls.TextBox tbxUrl1;

        protected global::System.Web.UI.WebControls.TextBox tbxSummarize;

        protected global::System.Web.UI.WebControls.TextBox tbxContent;

        protected global::System.Web.UI.WebControls.TextBox tbxOrders;

        protected global::System.Web.UI.WebControls.Button btnPost;
    }
}
