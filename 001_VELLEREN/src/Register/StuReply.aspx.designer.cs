namespace VELLEREN.Register
{
    public partial class StuReply
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::System.Web.UI.WebControls.FormView fvSubject;

        protected global::System.Web.UI.WebControls.DataList DataList1;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;

        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;

        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;

        protected global::System.Web.UI.WebControls.TextBox tbxContent;

        protected global::System.Web.UI.WebControls.TextBox tbxNextReplyDate;

        protected global::System.Web.UI.WebControls.Button btnSubmit;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
