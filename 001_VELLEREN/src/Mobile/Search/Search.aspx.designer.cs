namespace VELLEREN.Mobile.Search
{
    public partial class Search
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label labSearchName;
        protected global::System.Web.UI.WebControls.Panel panelParams;
        protected global::System.Web.UI.WebControls.CheckBoxList cblColumn;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trChart;
        protected global::System.Web.UI.WebControls.DropDownList ddlChartType;
        protected global::System.Web.UI.WebControls.Literal litRemark;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::System.Web.UI.DataVisualization.Charting.Chart Chart1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
    }
}
