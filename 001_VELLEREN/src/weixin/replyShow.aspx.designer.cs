namespace VELLEREN.weixin
{
    public partial class replyShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Literal litContent;
    }
}
