namespace VELLEREN.Mobile
{
    public partial class Qrcode
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Image imgQrcode1;
        protected global::System.Web.UI.WebControls.Image imgQrcode2;
    }
}
