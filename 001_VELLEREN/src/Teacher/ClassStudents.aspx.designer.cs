namespace VELLEREN.Teacher
{
    public partial class ClassStudents
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.HyperLink hlkSMS;
        protected global::VELLEREN.UserCol.ReportControl ReportControl1;
        protected global::System.Web.UI.WebControls.DropDownList ddlOrderMode;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton Button1;
        protected global::VELLEREN.UserCol.ReportServer ReportServer1;
    }
}
