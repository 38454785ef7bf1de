namespace VELLEREN.Teacher
{
    public partial class PostOpinion
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink linkStyle;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.TextBox tbxStudentID;
        protected global::System.Web.UI.WebControls.Literal litStudentName;
        protected global::VELLEREN.UserCol.Progress Progress1;
        protected global::System.Web.UI.WebControls.TextBox tbxLateCount;
        protected global::System.Web.UI.WebControls.TextBox tbxAdvanceCount;
        protected global::System.Web.UI.WebControls.TextBox tbxTruancyCount;
        protected global::System.Web.UI.WebControls.TextBox tbxLeaveCount;
        protected global::System.Web.UI.WebControls.TextBox tbxFillCount;
        protected global::System.Web.UI.WebControls.TextBox tbxAttendance;
        protected global::System.Web.UI.WebControls.TextBox tbxOpinionDate;
        protected global::System.Web.UI.WebControls.TextBox tbxScore;
        protected global::System.Web.UI.WebControls.TextBox tbxScore1;
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::System.Web.UI.WebControls.TextBox tbxScore2;
        protected global::System.Web.UI.WebControls.Literal Literal2;
        protected global::System.Web.UI.WebControls.TextBox tbxScore3;
        protected global::System.Web.UI.WebControls.Literal Literal3;
        protected global::System.Web.UI.WebControls.TextBox tbxScore4;
        protected global::System.Web.UI.WebControls.Literal Literal4;
        protected global::System.Web.UI.WebControls.TextBox tbxScore5;
        protected global::System.Web.UI.WebControls.Literal Literal5;
        protected global::System.Web.UI.WebControls.TextBox tbxScoreName;
        protected global::System.Web.UI.WebControls.TextBox tbxSubScore;
        protected global::System.Web.UI.WebControls.TextBox tbxRemark;
        protected global::System.Web.UI.WebControls.Button btnAddItem;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.DropDownList ddlGrade;
        protected global::System.Web.UI.WebControls.TextBox tbxCertName;
        protected global::System.Web.UI.WebControls.TextBox tbxCertNumber;
        protected global::System.Web.UI.WebControls.TextBox tbxOpinion;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected global::System.Web.UI.UpdatePanel up;
        protected global::VELLEREN.UserCol.Dictionary Dictionary1;
    }
}
