namespace VELLEREN.Mobile
{
    public partial class sendmsg
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Repeater repStudents;
        protected global::System.Web.UI.WebControls.DropDownList rblMsgType;
        protected global::System.Web.UI.WebControls.Label labName1;
        protected global::System.Web.UI.WebControls.TextBox tbxKeyword1Coder;
        protected global::System.Web.UI.WebControls.Label labName2;
        protected global::System.Web.UI.WebControls.TextBox tbxKeyword2Coder;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divKeyword3;
        protected global::System.Web.UI.WebControls.Label labName3;
        protected global::System.Web.UI.WebControls.TextBox tbxKeyword3Coder;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divKeyword4;
        protected global::System.Web.UI.WebControls.Label labName4;
        protected global::System.Web.UI.WebControls.TextBox tbxKeyword4Coder;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divKeyword5;
        protected global::System.Web.UI.WebControls.Label labName5;
        protected global::System.Web.UI.WebControls.TextBox tbxKeyword5Coder;
        protected global::System.Web.UI.WebControls.CheckBox cbxSMS;
        protected global::System.Web.UI.WebControls.DropDownList ddlArticle;
        protected global::System.Web.UI.WebControls.TextBox tbxArticleContent;
        protected global::System.Web.UI.WebControls.Button btnPost;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.WebControls.HiddenField hfdArticleType;
        protected global::System.Web.UI.WebControls.HiddenField hfdArticleImages;
        protected global::System.Web.UI.WebControls.HiddenField hfdVoiceID;
    }
}
