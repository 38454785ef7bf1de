namespace VELLEREN.Consultant
{
    public partial class Move
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::System.Web.UI.WebControls.DropDownList ddlUser;

        protected global::VELLEREN.UserCol.SimpleCode SimpleCode1;

        protected global::System.Web.UI.WebControls.DropDownList ddlSchoolChange;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.WebControls.Label labMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
