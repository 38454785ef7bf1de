namespace VELLEREN.Mobile.Register
{
    public partial class PostOutBill
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::VELLEREN.UserCol.ReportServer ReportServer1;
        protected global::VELLEREN.Mobile.User_Col.col_StuControlPanel col_StuControlPanel1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.WebControls.TextBox tbxBillID;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.CheckBox cbxAutoID;
        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected global::System.Web.UI.WebControls.TextBox tbxTotalPay;
        protected global::System.Web.UI.WebControls.TextBox tbxFavourable;
        protected global::System.Web.UI.WebControls.DropDownList ddlDiscount;
        protected global::System.Web.UI.WebControls.DropDownList ddlDiscountDecimal;
        protected global::System.Web.UI.WebControls.TextBox tbxPayed;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.DropDownList ddlPostSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.WebControls.HyperLink hlkPayment;
    }
}
