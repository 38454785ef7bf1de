namespace VELLEREN.Register
{
    public partial class StuLessons
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.DropDownList ddlStuClass;
        protected global::System.Web.UI.WebControls.DropDownList ddlShowType;
        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.DropDownList ddlOrderMode;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
