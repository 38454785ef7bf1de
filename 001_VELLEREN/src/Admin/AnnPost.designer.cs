namespace VELLEREN.Admin
{
    public partial class AnnPost
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox tbxSubject;
        protected global::System.Web.UI.WebControls.DropDownList ddlViewer;
        protected global::VELLEREN.HtmlBox.HtmlBox tbxContent;
        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
