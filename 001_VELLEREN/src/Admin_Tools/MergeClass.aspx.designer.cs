namespace VELLEREN.Admin_Tools
{
    public partial class MergeClass
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.DropDownList ddlSourceSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlTargetSchool;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.WebControls.Label labMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
