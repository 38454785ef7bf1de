namespace VELLEREN.Mobile.Finance
{
    public partial class Arrearage
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;

        protected global::System.Web.UI.WebControls.Label labTitle;

        protected global::System.Web.UI.WebControls.Repeater repBlock;

        protected global::System.Web.UI.WebControls.Literal litPagerButton;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
