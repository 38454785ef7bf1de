namespace VELLEREN.Mobile.Teacher
{
    public partial class IDSignIn
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.Image imgFace;

        protected global::System.Web.UI.WebControls.Literal litStuInfo;

        protected global::System.Web.UI.WebControls.TextBox tbxSignInID;

        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnPost;

        protected global::System.Web.UI.WebControls.Label labMsg;

        protected global::System.Web.UI.WebControls.Repeater repStu;

        protected global::System.Web.UI.WebControls.GridView gvStu2;
    }
}
