namespace VELLEREN.weixin
{
    public partial class payment
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label labOut_trade_no;

        protected global::System.Web.UI.WebControls.Label labTotal_fee;

        protected global::System.Web.UI.WebControls.Label labBody;

        protected global::System.Web.UI.WebControls.Literal litMsg;
    }
}
