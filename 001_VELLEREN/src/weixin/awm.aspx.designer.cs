namespace VELLEREN.weixin
{
    public partial class awm
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;

        protected global::System.Web.UI.WebControls.DropDownList ddlCourse;

        protected global::System.Web.UI.WebControls.DropDownList ddlMedia;

        protected global::System.Web.UI.WebControls.DropDownList ddlUser;

        protected global::System.Web.UI.WebControls.DropDownList ddlCC;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.WebControls.TextBox tbxUrl;

        protected global::System.Web.UI.WebControls.Image imgTwoCode;
    }
}
