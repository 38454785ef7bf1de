namespace VELLEREN.Mobile.Admin
{
    public partial class PostUserGroup
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::System.Web.UI.WebControls.TextBox tbxUserGroupName;
        protected global::System.Web.UI.WebControls.CheckBoxList lbxUsers;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool0;
        protected global::System.Web.UI.WebControls.Button btnAddUser;
        protected global::System.Web.UI.WebControls.CheckBoxList lbxSelected;
        protected global::System.Web.UI.WebControls.Button btnRemoveUser;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
