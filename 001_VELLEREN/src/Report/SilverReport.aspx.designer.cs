namespace VELLEREN.Report
{
    public partial class SilverReport
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Literal litCode;

        protected global::System.Web.UI.DataVisualization.Charting.Chart Chart1;
    }
}
