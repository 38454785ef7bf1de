namespace VELLEREN.Mobile.Student
{
    public partial class BuyStuClass
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label labClassName;

        protected global::System.Web.UI.WebControls.DropDownList ddlAmount;

        protected global::System.Web.UI.WebControls.Label labUnitName;

        protected global::System.Web.UI.WebControls.Label labAllFee;

        protected global::System.Web.UI.WebControls.Label labFav;

        protected global::System.Web.UI.WebControls.Button btnBuy;
    }
}
