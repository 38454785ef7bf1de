/*
 * Lists open classes for front-desk staff, filtered by campus, course type, course, teacher and
 * class state. Filters are restored from the query string on first load and written back to it by
 * the search button, so a filtered view survives a reload. The campus selection drives the teacher
 * and course-type lists, and the course-type selection drives the course list through CourseBind.
 * Each repeater row's enrol link is styled active or disabled by comparing planned and enrolled
 * head counts.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using VELLEREN.Kernel;
using VELLEREN.UserCol;
using VELLEREN.Mobile.User_Col;

namespace VELLEREN.Mobile.Register
{
    public partial class FoundClass : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Both permission checks run on every request, before any list is filled.
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_开班信息查询);

            swq.JScript.wpCalendar();

            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "所有校区");
                ddlSchool.DataBind();
                // The query-string campus is applied only while the dropdown is enabled. The
                // teacher and course-type lists below are then filled for whichever campus ended
                // up selected.
                if (ddlSchool.Enabled) swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(int.Parse(ddlSchool.SelectedValue), "", " ");
                ddlTeacher.DataBind();
                ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(int.Parse(ddlSchool.SelectedValue), "", " ");
                ddlCourseType.DataBind();
                
                
                swq.Web.Selected(ddlCourseType, Request.QueryString["CourseTypeID"]);
                // The course list must be rebound for the chosen course type before CourseID can
                // be selected from the query string on the next line.
                ddlCourseType_SelectedIndexChanged(ddlCourseType, new EventArgs());
                swq.Web.Selected(ddlCourse, Request.QueryString["CourseID"]);
                swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);
                swq.Web.Selected(ddlClassState, Request.QueryString["ClassState"]);
                Bind();

            }
        }
        private void Bind()
        {
            // Clears locked classes using the configured pay window, then re-reads the class list.
            StuBuyManager.ClearLockClass(swq.PayMinutes);

            bool isOneClass = swq.Data.GetBoolean(ViewState["isOneClass"], false);

            // Every filter value is passed through int.Parse, so each dropdown must hold a numeric
            // value when Bind runs.
            DataTable dt =
                db.Class.GetClass(500, int.Parse(ddlClassState.SelectedValue),
                        int.Parse(ddlSchool.SelectedValue), int.Parse(ddlTeacher.SelectedValue),
                        int.Parse(ddlCourse.SelectedValue), 0, 0, -1);
            repBlock.DataSource = dt;
            repBlock.DataBind();
        }

        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // StuCount and PlanCount are unboxed directly to int, so both columns must be non-null
            // integers in every row.
            DataRowView drv = (DataRowView)e.Item.DataItem;
            int stuCount = (int)drv["StuCount"];
            int planCount = (int)drv["PlanCount"];

            //基本逻辑：如果计划人数 > 实际人数 则为可用链接态，否则禁用 并以文字提示
            if (planCount > stuCount)
            {
                HtmlContainerControl divAdd = (HtmlContainerControl)e.Item.FindControl("divAdd");
                divAdd.Attributes["class"] = "lab_button_sub";
                HyperLink hlkAdd = (HyperLink)e.Item.FindControl("hlkAdd");
            }
            else
            {
                HtmlContainerControl divAdd = (HtmlContainerControl)e.Item.FindControl("divAdd");
                divAdd.Attributes["class"] = "lab_button_sub disabled";
                HyperLink hlkAdd = (HyperLink)e.Item.FindControl("hlkAdd");
                hlkAdd.Enabled = false;
                hlkAdd.Text = "已招满";
            }

        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
        }

       

        protected void btnSelect_Click(object sender, EventArgs e)
        {
            // Starts from the current query so parameters not set below are carried over. The
            // filters then travel in the URL and are restored by Page_Load on the next load.
            QueryString qs = new QueryString(Request.Url.Query);

            qs.Add("SchoolID", ddlSchool.SelectedValue);
            qs.Add("TeacherID", ddlTeacher.SelectedValue);
            qs.Add("CourseTypeID", ddlCourseType.SelectedValue);
            qs.Add("CourseID",ddlCourse.SelectedValue);
            qs.Add("ClassState", ddlClassState.SelectedValue);

            qs.Add("GetUrl", Request.QueryString["GetUrl"]);
            qs.Go();
        }

        protected void ddlSchool_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Teacher and course-type lists are rebound before CourseBind, because CourseBind
            // reads the new course-type selection.
            ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(int.Parse(ddlSchool.SelectedValue), "", " ");
            ddlTeacher.DataBind();
            ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(int.Parse(ddlSchool.SelectedValue), "", " ");
            ddlCourseType.DataBind();
            CourseBind();
        }
        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            CourseBind();
        }
        private void CourseBind()
        {
            // A course type of "0" means no type filter, so every course of the campus is listed.
            if (ddlCourseType.SelectedValue == "0")
            {
                ddlCourse.DataSource = swq.Cache.FillSchoolCourses(int.Parse(ddlSchool.SelectedValue), "", " ");
            }
            else
            {
                // The course type is parsed to an int before being concatenated into the row
                // filter, so only a numeric value reaches the filter text.
                ddlCourse.DataSource = swq.Cache.FillSchoolCourses(int.Parse(ddlSchool.SelectedValue), "CourseTypeID=" + int.Parse(ddlCourseType.SelectedValue), " ");
            }
            ddlCourse.DataBind();
        }
        
    }
}
