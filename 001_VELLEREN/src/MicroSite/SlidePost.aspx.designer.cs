namespace VELLEREN.MicroSite
{
    public partial class SlidePost
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox tbxSlideName;

        protected global::System.Web.UI.WebControls.RadioButtonList rblSlideMode;

        protected global::System.Web.UI.WebControls.TextBox tbxTitle1;

        protected global::System.Web.UI.WebControls.TextBox tbxImage1;

        protected global::System.Web.UI.WebControls.TextBox tbxUrl1;

        protected global::System.Web.UI.WebControls.TextBox tbxTitle2;

        protected global::System.Web.UI.WebControls.TextBox tbxImage2;

        protected global::System.Web.UI.WebControls.TextBox tbxUrl2;

        protected global::System.Web.UI.WebControls.TextBox tbxTitle3;

        protected global::System.Web.UI.WebControls.TextBox tbxImage3;

        protected global::System.Web.UI.WebControls.TextBox tbxUrl3;

        protected global::System.Web.UI.WebControls.TextBox tbxTitle4;

        protected global::System.Web.UI.WebControls.TextBox tbxImage4;

        protected global::System.Web.UI.WebControls.TextBox tbxUrl4;

        protected global::System.Web.UI.WebControls.TextBox tbxTitle5;

        protected global::System.Web.UI.WebControls.TextBox tbxImage5;

        protected global::System.Web.UI.WebControls.TextBox tbxUrl5;

        protected global::System.Web.UI.WebControls.DropDownList ddlLockSite;

        protected global::System.Web.UI.WebControls.Button btnPost;
    }
}
