namespace VELLEREN.Finance
{
    public partial class EditLesson
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.UserCol.Ann Ann1;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlYear;
        protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
        protected global::System.Web.UI.WebControls.DropDownList ddlLessonType;
        protected global::System.Web.UI.WebControls.DropDownList ddlTeacher;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected global::System.Web.UI.WebControls.DropDownList ddlAssistant;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode2;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.ListBox lbxAllClass;
        protected global::System.Web.UI.WebControls.Button btnAdd;
        protected global::System.Web.UI.WebControls.Button btnDel;
        protected global::System.Web.UI.WebControls.ListBox lbxSelectClass;
        protected global::System.Web.UI.WebControls.DropDownList ddlTo;
        protected global::System.Web.UI.WebControls.DropDownList ddlFormula;
        protected global::System.Web.UI.HtmlControls.HtmlTable tbF;
        protected global::System.Web.UI.WebControls.TextBox tbxLessonFee;
        protected global::System.Web.UI.WebControls.TextBox tbxTALessonFee;
        protected global::System.Web.UI.WebControls.TextBox tbxOneC;
        protected global::System.Web.UI.WebControls.TextBox tbxA;
        protected global::System.Web.UI.WebControls.TextBox tbxB;
        protected global::System.Web.UI.WebControls.TextBox tbxC0;
        protected global::System.Web.UI.WebControls.TextBox tbxC;
        protected global::System.Web.UI.WebControls.TextBox tbxC1;
        protected global::System.Web.UI.WebControls.TextBox tbxC2;
        protected global::System.Web.UI.WebControls.TextBox tbxC3;
        protected global::System.Web.UI.WebControls.TextBox tbxP;
        protected global::System.Web.UI.WebControls.Button btnSave;
    }
}
