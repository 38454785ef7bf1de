namespace VELLEREN.Commodity
{
    public partial class PostTuneOut
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label labStoreroomName;
        protected global::System.Web.UI.WebControls.DropDownList ddlStoreroom;
        protected global::System.Web.UI.WebControls.TextBox tbxAmount;
        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
