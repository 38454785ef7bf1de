namespace VELLEREN.Consultant
{
    public partial class FoundStu
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;

        protected global::System.Web.UI.WebControls.TextBox tbxStudentName;

        protected global::System.Web.UI.WebControls.TextBox tbxTel;

        protected global::System.Web.UI.WebControls.Button btnSelect;

        protected global::System.Web.UI.WebControls.Label labTitle;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;

        protected global::System.Web.UI.WebControls.Label labTitle2;

        protected global::System.Web.UI.WebControls.GridView GridView2;
    }
}
