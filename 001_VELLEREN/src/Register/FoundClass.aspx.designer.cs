namespace VELLEREN.Register
{
	public partial class FoundClass
	{
		protected System.Web.UI.HtmlControls.HtmlLink linkStyle;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected VELLEREN.UserCol.Ann Ann1;
		protected System.Web.UI.WebControls.DropDownList ddlSchool;
		protected System.Web.UI.WebControls.TextBox tbxClassID;
		protected System.Web.UI.WebControls.TextBox tbxClassName;
		protected System.Web.UI.WebControls.DropDownList ddlCourseType;
		protected System.Web.UI.WebControls.DropDownList ddlCourse;
		protected System.Web.UI.WebControls.DropDownList ddlClassType;
		protected System.Web.UI.WebControls.DropDownList ddlClassState;
		protected System.Web.UI.WebControls.DropDownList ddlTeacher;
		protected VELLEREN.UserCol.SimpleCode SimpleCode1;
		protected System.Web.UI.WebControls.Button btnSelect;
		protected System.Web.UI.WebControls.Repeater repBlock;
		protected System.Web.UI.WebControls.Literal litPagerButton;
		protected System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
	}
}
