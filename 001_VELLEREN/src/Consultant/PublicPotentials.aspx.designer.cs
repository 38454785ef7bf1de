namespace VELLEREN.Consultant
{
    public partial class PublicPotentials
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.DropDownList ddlSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlCourse;
        protected global::System.Web.UI.WebControls.TextBox tbxPotentialName;
        protected global::System.Web.UI.WebControls.TextBox tbxTel;
        protected global::System.Web.UI.WebControls.TextBox tbxQQ;
        protected global::System.Web.UI.WebControls.TextBox tbxStartDate;
        protected global::System.Web.UI.WebControls.TextBox tbxEndDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlAgeStart;
        protected global::System.Web.UI.WebControls.DropDownList ddlAgeEnd;
        protected global::System.Web.UI.WebControls.TextBox tbxSchool;
        protected global::System.Web.UI.WebControls.DropDownList ddlGrade;
        protected global::System.Web.UI.WebControls.TextBox tbxClass;
        protected global::System.Web.UI.WebControls.DropDownList ddlMedia;
        protected global::System.Web.UI.WebControls.ListBox ddlStatus;
        protected global::System.Web.UI.WebControls.DropDownList ddlNextReplyDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlConsult;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode1;
        protected global::System.Web.UI.WebControls.DropDownList ddlGather;
        protected global::VELLEREN.UserCol.SimpleCode SimpleCode2;
        protected global::System.Web.UI.WebControls.Button btnSelect;
        protected global::System.Web.UI.WebControls.DropDownList ddlOrderMode;
        protected global::System.Web.UI.WebControls.Button btnMy;
        protected global::VELLEREN.UserCol.Progress Progress1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.UpdatePanel up;
        protected global::VELLEREN.UserCol.Dictionary Dictionary1;
    }
}
