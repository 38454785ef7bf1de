namespace VELLEREN.Mobile.Student
{
    public partial class Topic
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl body;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel upMsgs;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNullMsg;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.WebControls.Button btnUpdate;
    }
}
