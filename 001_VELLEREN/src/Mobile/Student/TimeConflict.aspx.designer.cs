namespace VELLEREN.Mobile.Student
{
    public partial class TimeConflict
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl yesc;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl noc;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
