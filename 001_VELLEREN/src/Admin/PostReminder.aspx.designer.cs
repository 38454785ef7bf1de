namespace VELLEREN.Admin
{
    public partial class PostReminder
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox tbxTitle;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator _tbxTitle;
        protected global::System.Web.UI.WebControls.TextBox tbxMessage;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator _tbxMessage;
        protected global::System.Web.UI.WebControls.Button btnDefaultSet;
        protected global::VELLEREN.UserCol.CodeBox tbxCountSql;
        protected global::VELLEREN.UserCol.CodeBox tbxContentSql;
        protected global::System.Web.UI.WebControls.TextBox tbxNavigateUrl;
        protected global::System.Web.UI.WebControls.TextBox tbxTarget;
        protected global::System.Web.UI.WebControls.DropDownList ddlAllow;
        protected global::System.Web.UI.WebControls.DropDownList ddlGroupAndUsers;
        protected global::System.Web.UI.WebControls.ListBox lbxSelected;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.Button btnClear;
        protected global::System.Web.UI.WebControls.ListBox lbxGroupAndUsers;
        protected global::System.Web.UI.WebControls.RadioButtonList rblLockState;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
