namespace VELLEREN.Mobile.Class
{
    public partial class ClassStudents
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;

        protected global::VELLEREN.Mobile.User_Col.col_ClassControlPanel col_ClassControlPanel1;

        protected global::VELLEREN.UserCol.ReportServer ReportServer1;

        protected global::System.Web.UI.WebControls.DropDownList ddlOrderMode;

        protected global::System.Web.UI.WebControls.HyperLink hlkSMS;

        protected global::System.Web.UI.WebControls.HyperLink hlkWX;

        protected global::VELLEREN.UserCol.ReportControl ReportControl1;

        protected global::System.Web.UI.WebControls.Repeater repBlock;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;
    }
}
