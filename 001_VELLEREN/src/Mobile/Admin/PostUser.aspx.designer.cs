namespace VELLEREN.Mobile.Admin
{
    public partial class PostUser
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.TextBox tbxTrueName;
        protected global::System.Web.UI.WebControls.TextBox __tbxUserName;
        protected global::System.Web.UI.WebControls.TextBox __tbxPassword;
        protected global::System.Web.UI.WebControls.TextBox tbxPassword2;
        protected global::System.Web.UI.WebControls.CustomValidator _Password;
        protected global::System.Web.UI.WebControls.Image imgFace;
        protected global::System.Web.UI.WebControls.DropDownList ddlUserFace;
        protected global::System.Web.UI.WebControls.TextBox tbxMobileTel;
        protected global::System.Web.UI.WebControls.DropDownList ddlLockState;
        protected global::System.Web.UI.UpdatePanel upUserGroup;
        protected global::System.Web.UI.WebControls.CheckBoxList lbxUserGroups;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool0;
        protected global::System.Web.UI.WebControls.Button btnAddUser;
        protected global::System.Web.UI.UpdatePanel upSelected;
        protected global::System.Web.UI.WebControls.CheckBoxList lbxSelected;
        protected global::System.Web.UI.WebControls.Button btnRemoveUser;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
