namespace VELLEREN.Affairs
{
    public partial class Change
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
    }
}
