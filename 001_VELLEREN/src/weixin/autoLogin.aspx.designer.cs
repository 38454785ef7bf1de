namespace VELLEREN.WeiXin
{
    public partial class autoLogin
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
