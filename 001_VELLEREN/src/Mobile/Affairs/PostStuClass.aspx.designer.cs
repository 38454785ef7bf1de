namespace VELLEREN.Mobile.Affairs
{
    public partial class PostStuClass
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;

        protected global::VELLEREN.Mobile.User_Col.col_StuControlPanel col_StuControlPanel1;

        protected global::VELLEREN.UserCol.Ann Ann1;

        protected global::System.Web.UI.WebControls.FormView fvClass;

        protected global::VELLEREN.UserCol.QuantifiedCol QuantifiedCol1;

        protected global::System.Web.UI.WebControls.DropDownList ddlScState;

        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;

        protected global::System.Web.UI.WebControls.DropDownList ddlContinueReg;

        protected global::System.Web.UI.WebControls.TextBox tbxRemark;

        protected global::System.Web.UI.WebControls.DropDownList ddlPostSchool;

        protected global::System.Web.UI.WebControls.DropDownList ddlUser;

        protected global::System.Web.UI.WebControls.CheckBox cbxSMS;

        protected global::System.Web.UI.WebControls.Button btnSave;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
