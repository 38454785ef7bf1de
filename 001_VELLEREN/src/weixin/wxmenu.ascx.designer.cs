namespace VELLEREN.weixin
{
    public partial class wxmenu
    {
        protected global::System.Web.UI.WebControls.TextBox tbxName;

        protected global::System.Web.UI.WebControls.DropDownList ddlType;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trKey;

        protected global::System.Web.UI.WebControls.TextBox tbxKey;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trUrl;

        protected global::System.Web.UI.WebControls.TextBox tbxUrl;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trMediaID;

        protected global::System.Web.UI.WebControls.TextBox tbxMedia_ID;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trAppID;

        protected global::System.Web.UI.WebControls.TextBox tbxAppID;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trPagePath;

        protected global::System.Web.UI.WebControls.TextBox tbxPagePath;
    }
}
