namespace VELLEREN.Mobile
{
    public partial class Consult
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.TextBox tbxPotentialName;
        protected global::System.Web.UI.WebControls.RadioButtonList rblSex;
        protected global::System.Web.UI.WebControls.TextBox tbxAppellation;
        protected global::System.Web.UI.WebControls.DropDownList ddlOldStudent;
        protected global::System.Web.UI.WebControls.TextBox tbxStudentID;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlCourse;
        protected global::System.Web.UI.WebControls.TextBox tbxTimeRule;
        protected global::System.Web.UI.WebControls.TextBox tbxTel;
        protected global::System.Web.UI.WebControls.TextBox tbxPhone;
        protected global::System.Web.UI.WebControls.TextBox tbxQQ;
        protected global::System.Web.UI.WebControls.TextBox tbxEmail;
        protected global::System.Web.UI.WebControls.TextBox tbxSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlGrade;
        protected global::System.Web.UI.WebControls.TextBox tbxClass;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow c1;
        protected global::System.Web.UI.WebControls.Label labCustom1;
        protected global::System.Web.UI.WebControls.TextBox tbxCustom1;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow c2;
        protected global::System.Web.UI.WebControls.Label labCustom2;
        protected global::System.Web.UI.WebControls.TextBox tbxCustom2;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow c3;
        protected global::System.Web.UI.WebControls.Label labCustom3;
        protected global::System.Web.UI.WebControls.TextBox tbxCustom3;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow c4;
        protected global::System.Web.UI.WebControls.Label labCustom4;
        protected global::System.Web.UI.WebControls.TextBox tbxCustom4;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow c5;
        protected global::System.Web.UI.WebControls.Label labCustom5;
        protected global::System.Web.UI.WebControls.TextBox tbxCustom5;
        protected global::System.Web.UI.WebControls.DropDownList ddlMedia;
        protected global::System.Web.UI.WebControls.DropDownList ddlStatus;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.Button btnPost;
    }
}
