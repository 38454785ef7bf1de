namespace VELLEREN.Mobile.Class
{
    public partial class TodayLessons
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;

        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;

        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.WebControls.RadioButtonList rblTruancy;

        protected global::System.Web.UI.WebControls.Button btnExc;

        protected global::System.Web.UI.WebControls.GridView GridView1;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
