namespace VELLEREN
{
    public partial class Error
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Image imgIco;
        protected global::System.Web.UI.WebControls.Label labMessage;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl labSendBUG;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnSendBUG;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnBack;
        protected global::System.Web.UI.WebControls.Button btnReg;
    }
}
