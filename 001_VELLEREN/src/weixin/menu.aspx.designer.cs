namespace VELLEREN.weixin
{
    public partial class menu
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::VELLEREN.UserCol.Ann Ann1;

        protected wxmenu wxmenu1;

        protected wxmenu wxmenu1_1;

        protected wxmenu wxmenu1_2;

        protected wxmenu wxmenu1_3;

        protected wxmenu wxmenu1_4;

        protected wxmenu wxmenu1_5;

        protected wxmenu wxmenu2;

        protected wxmenu wxmenu2_1;

        protected wxmenu wxmenu2_2;

        protected wxmenu wxmenu2_3;

        protected wxmenu wxmenu2_4;

        protected wxmenu wxmenu2_5;

        protected wxmenu wxmenu3;

        protected wxmenu wxmenu3_1;

        protected wxmenu wxmenu3_2;

        protected wxmenu wxmenu3_3;

        protected wxmenu wxmenu3_4;

        protected wxmenu wxmenu3_5;

        protected global::System.Web.UI.WebControls.Button btnPost;
    }
}
