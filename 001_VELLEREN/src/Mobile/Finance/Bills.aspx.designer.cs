namespace VELLEREN.Mobile.Finance
{
    public partial class Bills
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;

        protected global::VELLEREN.UserCol.ReportServer ReportServer1;

        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;

        protected global::System.Web.UI.WebControls.TextBox tbxBillID;

        protected global::System.Web.UI.WebControls.Button btnSearch;

        protected global::System.Web.UI.WebControls.Repeater repBlock;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;

        protected global::System.Web.UI.WebControls.Repeater reItems;
    }
}
