namespace VELLEREN.Mobile.Payment
{
    public partial class Return_Url
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTrade_no;
        protected global::System.Web.UI.WebControls.Label lbOut_trade_no;
        protected global::System.Web.UI.WebControls.Label lbTotal_fee;
        protected global::System.Web.UI.WebControls.Label lbSubject;
        protected global::System.Web.UI.WebControls.Label lbBody;
        protected global::System.Web.UI.WebControls.Label lbBuyer_email;
        protected global::System.Web.UI.WebControls.Label lbTrade_status;
        protected global::System.Web.UI.WebControls.Label lbVerify;
    }
}
