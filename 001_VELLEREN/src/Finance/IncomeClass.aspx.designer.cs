namespace VELLEREN.Finance
{
    public partial class IncomeClass
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.DropDownList ddlIncome;
        protected global::System.Web.UI.WebControls.Label labIncomeClassName;
        protected global::System.Web.UI.WebControls.TextBox tbxIncomeClassName;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
