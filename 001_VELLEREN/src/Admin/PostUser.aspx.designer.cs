namespace VELLEREN.Admin
{
    public partial class PostUser
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.TextBox tbxTrueName;
        protected global::System.Web.UI.WebControls.TextBox tbxUserName;
        protected global::System.Web.UI.WebControls.TextBox tbxPassword;
        protected global::System.Web.UI.WebControls.TextBox tbxPassword2;
        protected global::System.Web.UI.WebControls.CustomValidator _Password;
        protected global::System.Web.UI.WebControls.DropDownList ddlUserFace;
        protected global::System.Web.UI.WebControls.Image imgFace;
        protected global::System.Web.UI.WebControls.DropDownList ddlLockState;
        protected global::System.Web.UI.UpdatePanel upPub;
        protected global::System.Web.UI.WebControls.ListBox lbxSelected;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool0;
        protected global::System.Web.UI.WebControls.Button btnAddUser;
        protected global::System.Web.UI.WebControls.Button btnRemoveUser;
        protected global::System.Web.UI.WebControls.ListBox lbxUserGroups;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.TextBox tbxPhone;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
