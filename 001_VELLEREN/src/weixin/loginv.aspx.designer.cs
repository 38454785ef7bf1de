namespace VELLEREN.weixin
{
    public partial class loginv
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label labMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divBinds;

        protected global::System.Web.UI.WebControls.Repeater repBinds;

        protected global::System.Web.UI.WebControls.Button btnV;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAWM;

        protected global::System.Web.UI.HtmlControls.HtmlImage imgCode;

        protected global::System.Web.UI.WebControls.Button btnAddBind;
    }
}
