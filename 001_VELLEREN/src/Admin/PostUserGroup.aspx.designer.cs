namespace VELLEREN.Admin
{
    public partial class PostUserGroup
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox tbxUserGroupName;
        protected global::System.Web.UI.WebControls.ListBox lbxSelected;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool0;
        protected global::System.Web.UI.WebControls.Button btnAddUser;
        protected global::System.Web.UI.WebControls.Button btnRemoveUser;
        protected global::System.Web.UI.WebControls.ListBox lbxUsers;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
