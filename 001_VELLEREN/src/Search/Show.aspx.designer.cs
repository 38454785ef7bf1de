namespace VELLEREN.Search
{
    public partial class Show
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Button btnExportExcel;
        protected global::System.Web.UI.WebControls.LinkButton lbnWX;
        protected global::System.Web.UI.WebControls.LinkButton lbnSMS;
        protected global::System.Web.UI.WebControls.LinkButton lbnHighSMS;
    }
}
