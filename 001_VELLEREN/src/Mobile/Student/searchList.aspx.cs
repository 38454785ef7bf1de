/*
 * Shows a search list taken from swq.Cache in a repeater. A header above it holds the student's
 * name, face image and school name. The first request binds the list for group 20.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;

namespace VELLEREN.Mobile.Student
{
    public class searchList : autoStudentInfo
    {
        protected System.Web.UI.HtmlControls.HtmlLink mobileCss;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl face;
        protected global::System.Web.UI.WebControls.Label labName;
        protected global::System.Web.UI.WebControls.Label labSchoolName;
        protected global::System.Web.UI.WebControls.Repeater repBlock;
        protected global::System.Web.UI.WebControls.Literal litPagerButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl __mt_labBack;
        protected void Page_Load(object sender, EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            labName.Text = StuInfo.StudentName;
            // The face style is rebuilt on every request and kept out of view state.
            face.Style.Add("background-image", "url('" + base64Face() + "');");
            face.EnableViewState = false;
            labSchoolName.Text = swq.SchoolName;
            swq.JScript.regWin();
            if (!IsPostBack)
            {
                // Binding and DataBind run only on the first request; postbacks restore the
                // repeater from view state.
                Bind(20);
                DataBind();
            }
        }

        private void Bind(int groupID)
        {
            // A group id of -1 calls swq.Cache.GetSearch without a group, and any other value is
            // passed through as the group. The result goes to swq.Cache.Fill with null as its
            // second argument.
            System.Data.DataTable dtbl = swq.Cache.Fill(groupID == -1 ? swq.Cache.GetSearch() : swq.Cache.GetSearch(groupID), null);
            repBlock.DataSource = dtbl;
            repBlock.DataBind();
        }

        public string getType(object value)
        {
            // 0 and 1 map to the content and link labels; anything else, including a non-integer,
            // gives an empty string.
            if (value is int)
            {
                switch ((int)value)
                {
                    case 0:
                        return "内容";
                    case 1:
                        return "链接";
                }
            }
            return "";
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {

        }
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {

            }
        }
    }
}
