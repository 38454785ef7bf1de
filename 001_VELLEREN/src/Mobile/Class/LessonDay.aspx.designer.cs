namespace VELLEREN.Mobile.Class
{
    public partial class LessonDay
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::VELLEREN.Mobile.User_Col.col_Header col_Header1;

        protected global::System.Web.UI.WebControls.Label labDateAndTime;

        protected global::System.Web.UI.WebControls.Repeater repBlock;
    }
}
