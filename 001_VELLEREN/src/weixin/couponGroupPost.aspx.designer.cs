namespace VELLEREN.weixin
{
    public partial class couponGroupPost
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxCouponGroupName;

        protected global::System.Web.UI.WebControls.TextBox tbxImage1;

        protected global::System.Web.UI.WebControls.TextBox tbxImage2;

        protected global::System.Web.UI.WebControls.TextBox tbxImage3;

        protected global::System.Web.UI.WebControls.TextBox tbxOrders;

        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;

        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;

        protected global::System.Web.UI.WebControls.TextBox tbxAmountOfMoney;

        protected global::System.Web.UI.WebControls.TextBox tbxMaxBuyMoney;

        protected global::System.Web.UI.WebControls.TextBox tbxAmount;

        protected global::System.Web.UI.WebControls.DropDownList ddlTakeType;

        protected global::System.Web.UI.WebControls.TextBox tbxRemark;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
