namespace VELLEREN.Admin
{
    public partial class ExcelImport2
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.FileUpload fuExcel;

        protected global::System.Web.UI.WebControls.CheckBox cbxVColumn;

        protected global::System.Web.UI.WebControls.CheckBox cbxFilterRepeat;

        protected global::System.Web.UI.WebControls.Button btnImport;

        protected global::System.Web.UI.WebControls.Label labMsg;

        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
