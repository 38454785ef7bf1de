namespace VELLEREN.weixin
{
    public partial class signIn
    {
        protected global::System.Web.UI.HtmlControls.HtmlLink mobileCss;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.HiddenField hfdZB;

        protected global::System.Web.UI.WebControls.HiddenField hfSchoolName;

        protected global::System.Web.UI.WebControls.HiddenField hfSchoolID;

        protected global::System.Web.UI.WebControls.Label labStudentName;

        protected global::System.Web.UI.WebControls.Label lblLoacation;

        protected global::System.Web.UI.WebControls.Label labHomeName;

        protected global::System.Web.UI.WebControls.Label labClassName;

        protected global::System.Web.UI.WebControls.Label labClassID;

        protected global::System.Web.UI.WebControls.Label labStartDate;

        protected global::System.Web.UI.WebControls.Label labTime;

        protected global::System.Web.UI.WebControls.Label labClassroomName;

        protected global::System.Web.UI.WebControls.Label labLessons;

        protected global::System.Web.UI.WebControls.Label labMsg;

        protected global::System.Web.UI.WebControls.Button btnPost;

        protected global::System.Web.UI.WebControls.Repeater repOne;

        protected global::System.Web.UI.WebControls.Repeater repCross;
    }
}
