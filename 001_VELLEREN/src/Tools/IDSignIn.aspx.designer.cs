namespace VELLEREN.Tools
{
    public partial class IDSignIn
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.RadioButtonList rblClassType;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Image imgFace;
        protected global::System.Web.UI.WebControls.TextBox tbxSignInID;
        protected global::System.Web.UI.WebControls.CheckBox cbxPhoto;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnPost;
        protected global::System.Web.UI.WebControls.Label labMsg;
        protected global::System.Web.UI.WebControls.GridView gvStu;
        protected global::System.Web.UI.WebControls.GridView gvUser;
        protected global::System.Web.UI.WebControls.GridView gvStu2;
        protected global::System.Web.UI.WebControls.GridView gvStu3;
    }
}
