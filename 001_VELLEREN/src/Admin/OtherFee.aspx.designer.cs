namespace VELLEREN.Admin
{
    public partial class OtherFee
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxOtherFeeName;

        protected global::System.Web.UI.WebControls.DropDownList ddlUnit;

        protected global::System.Web.UI.WebControls.Button btnUnit;

        protected global::System.Web.UI.WebControls.TextBox tbxPrice;

        protected global::System.Web.UI.WebControls.Button btnAdd;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
