namespace VELLEREN.Register
{
    public partial class GoPayment
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::VELLEREN.UserCol.ReportServer ReportServer1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSellInfo;

        protected global::System.Web.UI.WebControls.Label labStudentID;

        protected global::System.Web.UI.WebControls.Label labStudentName;

        protected global::System.Web.UI.WebControls.Label labBillID;

        protected global::System.Web.UI.WebControls.Label labPayables;

        protected global::System.Web.UI.WebControls.Label labPayed;

        protected global::System.Web.UI.WebControls.Label labArrears;

        protected global::System.Web.UI.WebControls.Label labAvailable;

        protected global::System.Web.UI.WebControls.DropDownList ddlPayMethod;

        protected global::System.Web.UI.WebControls.TextBox tbxPayMoney;

        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;

        protected global::System.Web.UI.WebControls.TextBox tbxRemark;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trCredit;

        protected global::System.Web.UI.WebControls.TextBox tbxCreditExpiration;

        protected global::System.Web.UI.WebControls.DropDownList ddlPostSchool;

        protected global::System.Web.UI.WebControls.DropDownList ddlUser;

        protected global::System.Web.UI.WebControls.CheckBox cbxSMS;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
