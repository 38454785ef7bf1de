namespace VELLEREN.Mobile.Teacher
{
    public partial class LessonTime
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::VELLEREN.UserCol.Ann Ann1;
        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;
        protected global::VELLEREN.Mobile.User_Col.col_ClassControlPanel col_ClassControlPanel1;
        protected global::System.Web.UI.WebControls.HyperLink hlkAdd;
        protected global::System.Web.UI.WebControls.LinkButton lbnClear;
        protected global::System.Web.UI.WebControls.FormView fvClass;
        protected global::System.Web.UI.WebControls.Label labStartDate;
        protected global::System.Web.UI.WebControls.Label labLessons;
        protected global::VELLEREN.UserCol.Progress Progress1;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
    }
}
