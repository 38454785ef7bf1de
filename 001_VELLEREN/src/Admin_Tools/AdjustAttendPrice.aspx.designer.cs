namespace VELLEREN.Admin_Tools
{
    public partial class AdjustAttendPrice
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.DropDownList ddlAmount;

        protected global::System.Web.UI.WebControls.Button btnRe;

        protected global::System.Web.UI.WebControls.Label labAllCount;
    }
}
