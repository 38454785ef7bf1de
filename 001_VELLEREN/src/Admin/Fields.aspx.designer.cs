namespace VELLEREN.Admin
{
    public partial class Fields
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.DropDownList ddlFieldType;

        protected global::System.Web.UI.WebControls.Button btnGoto;

        protected global::System.Web.UI.WebControls.Button btnStuRole;

        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
