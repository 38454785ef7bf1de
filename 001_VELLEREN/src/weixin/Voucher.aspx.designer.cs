namespace VELLEREN.WeiXin
{
    public partial class Voucher
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

        protected global::System.Web.UI.WebControls.Image imgIco;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divHB;

        protected global::System.Web.UI.WebControls.Repeater repBlock;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMyHB;

        protected global::System.Web.UI.WebControls.Repeater repHongBao;
    }
}
