namespace VELLEREN.weixin
{
    public partial class remindPost2
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label labRemind;

        protected global::System.Web.UI.WebControls.TextBox tbxFirst;

        protected global::System.Web.UI.WebControls.TextBox tbxFirstColor;

        protected global::System.Web.UI.WebControls.Label labFirst;

        protected global::System.Web.UI.WebControls.DropDownList ddlKeyword1;

        protected global::System.Web.UI.WebControls.TextBox tbxKeyword1Color;

        protected global::System.Web.UI.WebControls.DropDownList ddlKeyword2;

        protected global::System.Web.UI.WebControls.TextBox tbxKeyword2Color;

        protected global::System.Web.UI.WebControls.DropDownList ddlKeyword3;

        protected global::System.Web.UI.WebControls.TextBox tbxKeyword3Color;

        protected global::System.Web.UI.WebControls.DropDownList ddlKeyword4;

        protected global::System.Web.UI.WebControls.TextBox tbxKeyword4Color;

        protected global::System.Web.UI.WebControls.DropDownList ddlKeyword5;

        protected global::System.Web.UI.WebControls.TextBox tbxKeyword5Color;

        protected global::System.Web.UI.WebControls.TextBox tbxRemark;

        protected global::System.Web.UI.WebControls.TextBox tbxRemarkColor;

        protected global::System.Web.UI.WebControls.Label labRemark;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trArticle;

        protected global::System.Web.UI.WebControls.DropDownList ddlArticle;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
