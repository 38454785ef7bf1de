namespace VELLEREN.Register
{
    public partial class PostStuCourse
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::VELLEREN.UserCol.Ann Ann1;
        protected global::System.Web.UI.WebControls.Label labMsg;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdRow;
        protected global::System.Web.UI.WebControls.TextBox tbxTitle;
        protected global::System.Web.UI.WebControls.Label labLessons;
        protected global::System.Web.UI.WebControls.Label labUnitPrice;
        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlUseScope;
        protected global::System.Web.UI.WebControls.DropDownList ddlStuClass;
        protected global::System.Web.UI.WebControls.DropDownList ddlLockState;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.DropDownList ddlPostSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlUser;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
