namespace VELLEREN.Report
{
    public partial class PostDataSet
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label labTitle;

        protected global::System.Web.UI.WebControls.TextBox tbxDataSetName;

        protected global::System.Web.UI.WebControls.DropDownList ddlParamName;

        protected global::System.Web.UI.WebControls.DropDownList ddlParamType;

        protected global::System.Web.UI.WebControls.Button btnDefaultSet;

        protected global::VELLEREN.UserCol.CodeBox tbxContent;

        protected global::System.Web.UI.WebControls.TextBox tbxRemark;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
