namespace VELLEREN.EasyAnalyzer
{
    public partial class FeeSurplusCount
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlClassType;
        protected global::System.Web.UI.WebControls.CheckBoxList cblColumn;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.WebControls.Button btnExportExcel;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
