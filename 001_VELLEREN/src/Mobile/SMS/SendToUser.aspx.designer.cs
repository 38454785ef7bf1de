namespace VELLEREN.Mobile.SMS
{
    public partial class SendToUser
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm FormPost;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::System.Web.UI.WebControls.CheckBoxList cblUsers;
        protected global::System.Web.UI.WebControls.CheckBox cbxAll;
        protected global::System.Web.UI.WebControls.TextBox tbxTargetNos;
        protected global::System.Web.UI.WebControls.TextBox tbxContent;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trUserLevel;
        protected global::System.Web.UI.WebControls.DropDownList ddlUserLevel;
        protected global::System.Web.UI.WebControls.CompareValidator _ddlUserLevel;
        protected global::System.Web.UI.WebControls.DropDownList ddlSmsTemplate;
        protected global::System.Web.UI.WebControls.DropDownList ddlGangway;
        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;
        protected global::System.Web.UI.WebControls.Button btnGoto;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
