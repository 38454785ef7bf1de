namespace VELLEREN.Mobile.Student
{
	public partial class LessonList
	{
		protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

		protected global::System.Web.UI.HtmlControls.HtmlForm Form1;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl face;

		protected global::System.Web.UI.WebControls.Label labName;

		protected global::System.Web.UI.WebControls.Label labSchoolName;

		protected global::System.Web.UI.WebControls.Repeater repBlock;

		protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
	}
}
