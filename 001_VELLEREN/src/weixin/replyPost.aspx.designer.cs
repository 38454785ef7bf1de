namespace VELLEREN.weixin
{
    public partial class replyPost
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxKeywordName;

        protected global::System.Web.UI.WebControls.DropDownList ddlAction;

        protected global::System.Web.UI.WebControls.DropDownList ddlArticle;

        protected global::System.Web.UI.WebControls.TextBox tbxContent;

        protected global::System.Web.UI.WebControls.Button btnPost;
    }
}
