namespace VELLEREN.Register
{
	public partial class PostOutBill
	{
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.GridView GridView1;
		protected System.Web.UI.WebControls.TextBox tbxBillID;
		protected System.Web.UI.WebControls.CheckBox cbxAutoID;
		protected System.Web.UI.WebControls.TextBox tbxDateAndTime;
		protected System.Web.UI.WebControls.TextBox tbxTotalPay;
		protected System.Web.UI.WebControls.TextBox tbxDiscount;
		protected System.Web.UI.WebControls.DropDownList ddlDiscount;
		protected System.Web.UI.WebControls.DropDownList ddlDiscountDecimal;
		protected System.Web.UI.WebControls.TextBox tbxPayed;
		protected System.Web.UI.WebControls.TextBox tbxRemark;
		protected System.Web.UI.WebControls.DropDownList ddlPostSchool;
		protected System.Web.UI.WebControls.DropDownList ddlUser;
		protected System.Web.UI.WebControls.Button btnPost;
		protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
		protected VELLEREN.UserCol.ReportServer ReportServer1;
	}
}
