namespace VELLEREN.Mobile.Finance
{
	public partial class PostSellBill
	{
		protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
		protected global::VELLEREN.UserCol.ReportServer ReportServer1;
		protected global::VELLEREN.Mobile.User_Col.col_StuControlPanel col_StuControlPanel1;
		protected global::VELLEREN.UserCol.Ann Ann1;
		protected global::System.Web.UI.WebControls.Label labStudentID;
		protected global::System.Web.UI.WebControls.Label labStudentName;
		protected global::System.Web.UI.WebControls.TextBox tbxBillID;
		protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;
		protected global::System.Web.UI.WebControls.TextBox tbxBarcode;
		protected global::System.Web.UI.WebControls.DropDownList ddlProductType;
		protected global::System.Web.UI.WebControls.DropDownList ddlProduct;
		protected global::VELLEREN.UserCol.SimpleCode SimpleCode1;
		protected global::System.Web.UI.WebControls.TextBox tbxAmount;
		protected global::System.Web.UI.WebControls.Label labUnitName;
		protected global::System.Web.UI.WebControls.TextBox tbxUnitPrice;
		protected global::System.Web.UI.HtmlControls.HtmlTableRow trSto;
		protected global::System.Web.UI.WebControls.DropDownList ddlStoreroom;
		protected global::System.Web.UI.WebControls.Button btnAddItem;
		protected global::System.Web.UI.WebControls.Repeater repBlock;
		protected global::System.Web.UI.WebControls.TextBox tbxTotalPay;
		protected global::System.Web.UI.WebControls.TextBox tbxFavourable;
		protected global::System.Web.UI.WebControls.DropDownList ddlDiscount;
		protected global::System.Web.UI.WebControls.DropDownList ddlDiscountDecimal;
		protected global::System.Web.UI.WebControls.TextBox tbxPayed;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAcc;
		protected global::System.Web.UI.WebControls.Label labMissing;
		protected global::System.Web.UI.WebControls.CheckBox cbxInstant;
		protected global::System.Web.UI.WebControls.DropDownList ddlPayMethod;
		protected global::System.Web.UI.WebControls.Label labArrearsTip;
		protected global::System.Web.UI.WebControls.TextBox tbxRemark;
		protected global::System.Web.UI.WebControls.CheckBox cbxSMS;
		protected global::System.Web.UI.WebControls.DropDownList ddlPostSchool;
		protected global::System.Web.UI.WebControls.DropDownList ddlUser;
		protected global::System.Web.UI.WebControls.HyperLink hlkPayment;
		protected global::System.Web.UI.WebControls.Button btnPost;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
	}
}
