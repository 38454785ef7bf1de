namespace VELLEREN.Search
{
    public partial class PostSearch
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.TextBox tbxSearchName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator _tbxSearchName;
        protected global::System.Web.UI.WebControls.Button btnRestoreDef;
        protected global::VELLEREN.UserCol.CodeBox tbxContent;
        protected global::VELLEREN.UserCol.CodeBox tbxShowContent;
        protected global::System.Web.UI.WebControls.DropDownList ddlAllow;
        protected global::System.Web.UI.WebControls.DropDownList ddlGroupAndUsers;
        protected global::System.Web.UI.WebControls.ListBox lbxSelected;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.Button btnClear;
        protected global::System.Web.UI.WebControls.ListBox lbxGroupAndUsers;
        protected global::System.Web.UI.WebControls.CheckBoxList cblSetGroup;
        protected global::System.Web.UI.WebControls.CustomValidator CustomValidator1;
        protected global::System.Web.UI.WebControls.RadioButtonList rblLockState;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
    }
}
