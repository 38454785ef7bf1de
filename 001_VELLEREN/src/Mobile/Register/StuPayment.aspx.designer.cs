namespace VELLEREN.Mobile.Register
{
    public partial class StuPayment
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::VELLEREN.UserCol.ReportServer ReportServer1;
        protected global::VELLEREN.Mobile.User_Col.col_StuControlPanel col_StuControlPanel1;
        protected global::System.Web.UI.WebControls.Label labStudentID;
        protected global::System.Web.UI.WebControls.FormView FormView1;
        protected global::System.Web.UI.WebControls.Label labStudentName;
        protected global::System.Web.UI.WebControls.DropDownList ddlPaymentType;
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
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSellInfo;
        protected global::System.Web.UI.WebControls.Label labPayed;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMissing;
        protected global::System.Web.UI.WebControls.Label labMissing;
        protected global::System.Web.UI.WebControls.FormView fvStudent;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton Button1;
    }
}
