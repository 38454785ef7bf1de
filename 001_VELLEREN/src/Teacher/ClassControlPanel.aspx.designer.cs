namespace VELLEREN.Teacher
{
	public partial class ClassControlPanel
	{
		protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
	}
}
