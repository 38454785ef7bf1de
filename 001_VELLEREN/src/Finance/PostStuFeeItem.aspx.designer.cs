namespace VELLEREN.Finance
{
    public partial class PostStuFeeItem
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::System.Web.UI.WebControls.Label labFeeItemName;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trType;

        protected global::System.Web.UI.WebControls.RadioButtonList rblType;

        protected global::System.Web.UI.WebControls.Label labUnitPrice;

        protected global::System.Web.UI.WebControls.Label labAmount;

        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;

        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;

        protected global::System.Web.UI.WebControls.TextBox tbxAmount;

        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;

        protected global::System.Web.UI.WebControls.TextBox tbxNextPrice;

        protected global::System.Web.UI.WebControls.TextBox tbxRemark;

        protected global::System.Web.UI.WebControls.DropDownList ddlPostSchool;

        protected global::System.Web.UI.WebControls.DropDownList ddlUser;

        protected global::System.Web.UI.WebControls.Button btnSave;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
