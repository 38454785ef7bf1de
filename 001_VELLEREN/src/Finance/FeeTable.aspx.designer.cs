namespace VELLEREN.Finance
{
    public partial class dz_FeeTable
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Button btnUp;

        protected global::System.Web.UI.WebControls.Label labMonth;

        protected global::System.Web.UI.WebControls.Button btnDown;

        protected global::System.Web.UI.WebControls.Button btnShow;

        protected global::System.Web.UI.WebControls.TextBox tbxDateAndTime;

        protected global::System.Web.UI.WebControls.Literal litContent;
    }
}
