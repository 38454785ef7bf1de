/*
 * Moves students out of the class named by the ClassID query value into another class picked from
 * filtered lists. The left list holds the current class's students keyed by StuClassID. Course
 * type narrows the courses, and course and state narrow the target classes, whose selection fills
 * the target's student list. The move runs under an application-wide lock through
 * ChangeManager.FastChangeClass, and both student lists are then rebound.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VELLEREN;
using static VELLEREN.swq;
using static VELLEREN.db;
using VELLEREN.Kernel;
using Rs = VELLEREN.SafeConverter;

namespace VELLEREN.Class
{
    public class CollChangeClass : autoUserInfo
    {
        protected HtmlLink linkStyle;
        protected HtmlForm form1;
        protected DropDownList ddlCourseType;
        protected DropDownList ddlCourse;
        protected DropDownList ddlState;
        protected DropDownList ddlClass;
        protected ListBox lbxSelected;
        protected Button btnAddStudent;
        protected ListBox lbxStudents;
        protected Label labMsg;
        protected HtmlGenericControl __mt_labBack;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both a purview group and a single purview are required, and ClassID is parsed with
            // int.Parse, so a missing value throws.
            CallPurviewGroup(PurviewGroup.教务管理权限);
            CallPurview(Purviews.教务_教务_选班处理);
            VSchool(KeyName.ClassID, int.Parse(Request.QueryString["ClassID"]));
            if (!IsPostBack)
            {
                ddlCourseType.DataSource = swq.Cache.Fill(swq.Cache.GetCourseType(), " ");
                ddlCourseType.DataBind();

                BindClass();
                BindSelected();
            };
        }
        /// <summary>
        /// Rebuilds the target list with a placeholder value "0" first; filters are ddlState, the
        /// user's school and the selected course, or course 0 when the course list has no
        /// selection.
        /// </summary>
        private void BindClass()
        {
            ddlClass.Items.Clear();
            ddlClass.Items.Add(new ListItem(Rs.Strings.请选择, "0"));
            DataRow[] dr = db.Class.GetClass(1000, int.Parse(ddlState.SelectedValue), UserInfo.SchoolID, 0, ddlCourse.SelectedItem == null ? 0 : int.Parse(ddlCourse.SelectedValue), 0, 0, -1).Select();
            if (dr.Length == 0) return;
            for (int i = 0; i < dr.Length; i++)
            {
                // The item value is the ClassID; the text combines the ID, the start date as
                // month-day, the class name and TimeRule.
                ddlClass.Items.Add(new ListItem(dr[i]["ClassID"] + "\0 [" + Convert.ToDateTime(dr[i]["StartDate"]).ToString("MM-dd") + "," + dr[i]["ClassName"] + "," + dr[i]["TimeRule"] + "]", dr[i]["ClassID"].ToString()));
            }
        }
        private void BindSelected()
        {
            lbxSelected.DataSource = db.Class.GetStudents(int.Parse(Request.QueryString["ClassID"]));
            lbxSelected.DataValueField = "StuClassID";
            lbxSelected.DataTextField = "StudentName";
            lbxSelected.DataBind();
        }
        private void BindStudents()
        {
            // Skipped while the placeholder is selected, so the target student list keeps its
            // previous contents.
            if (ddlClass.SelectedItem != null && ddlClass.SelectedItem.Value != "0")
            {
                lbxStudents.DataSource = db.Class.GetStudents(int.Parse(ddlClass.SelectedValue));
                lbxStudents.DataValueField = "StuClassID";
                lbxStudents.DataTextField = "StudentName";
                lbxStudents.DataBind();
            };
        }
        protected void btnAddStudent_Click(object sender, EventArgs e)
        {
            if (lbxSelected.SelectedItem != null)
            {
                // A student and a real target class are both required; if either is missing, a
                // prompt goes to labMsg and nothing changes.
                if (ddlClass.SelectedItem == null || ddlClass.SelectedItem.Value == "0")
                {
                    labMsg.Text = "提示：请选择班级。"; return;
                }
                // Application.Lock serialises this block across all requests of the application,
                // so only one class change runs at a time.
                Application.Lock();
                VerifyPost();
                labMsg.Text = "";
                // Passes the selected StuClassID and the target ClassID with the acting user's ID
                // and name; the returned string is shown as the result.
                string s = ChangeManager.FastChangeClass(swq.Tools.GetInt(lbxSelected.SelectedValue), swq.Tools.GetInt(ddlClass.SelectedValue), UserInfo.UserID, UserInfo.TrueName);
                labMsg.Text = lbxSelected.SelectedItem.Text + "转班结果：" + s;
                // Both lists are reread so they reflect the outcome of the change.
                BindSelected();
                BindStudents();
                Application.UnLock();
            }
            else
            {
                labMsg.Text = "提示：请选择学员。";
            }
        }
        protected void ddlClass_SelectedIndexChanged( object sender, EventArgs e )
        {
            BindStudents();
        }
        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Value "0" lists every cached course; any other value filters by CourseTypeID. The
            // class list is rebuilt only on a course or state change, not here.
            if (ddlCourseType.SelectedValue == "0")
            {
                ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetCourse(), " ");
                ddlCourse.DataBind();
            }
            else
            {
                ddlCourse.DataSource = swq.Cache.Fill(swq.Cache.GetCourse(), "CourseTypeID = " + ddlCourseType.SelectedValue, " ");
                ddlCourse.DataBind();
            }
        }
        protected void ddlCourse_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindClass();
        }
        protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindClass();
        }
    }
}
