/*
 * Class search page. Page_Load checks permissions, fills the school, course type and teacher
 * lists, restores the filters from the query string and the sort order from a cookie or the query,
 * then calls Bind. btnSelect_Click puts the current filters into URL parameters for the next load
 * to read, so the query string, not control state, drives the search. Changing ddlOrderMode saves
 * the order in a cookie and rebinds at once. ddlCourseType_SelectedIndexChanged refills the course
 * list for the chosen type.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using VELLEREN;

namespace VELLEREN.Register
{
    public partial class ClassList : autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Access needs both the group and the permission named here; ValidatePurview adds a
            // further permission only for delete postbacks.
            CallPurviewGroup(PurviewGroup.咨询报名权限);
            CallPurview(Purviews.客服_前台文员_开班信息查询);

            ValidatePurview();

            swq.JScript.wpCalendar();

            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");

            if (!IsPostBack)
            {
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(UserInfo, "", " ");
                ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(UserInfo, swq.FilterUsers ? "IsTeacher=1" : "", " ");
                ddlSchool.DataBind();
                ddlCourseType.DataBind();
                ddlTeacher.DataBind();

                if (Request.QueryString["ClassID"] != null)
                {
                    tbxClassID.Text = Request.QueryString["ClassID"];
                }

                if (Request.QueryString["ClassName"] != null)
                {
                    tbxClassName.Text = Request.QueryString["ClassName"];
                }

                // The cookie order is applied first and the OrderMode query value after it, so the
                // query value overrides the saved cookie.
                if (Request.Cookies["ClassList_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["ClassList_Order"].Value);
                }

                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }

                // The school is taken from the query only while the list is enabled.
                if (ddlSchool.Enabled)
                {
                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                }
                swq.Web.Selected(ddlCourseType, Request.QueryString["CourseTypeID"]);

                // The course list must be refilled for the chosen type before CourseID can be
                // selected in it, hence the manual call between the two.
                ddlCourseType_SelectedIndexChanged(ddlCourseType, new EventArgs());

                swq.Web.Selected(ddlCourse, Request.QueryString["CourseID"]);
                swq.Web.Selected(ddlClassType, Request.QueryString["ClassType"]);
                swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);
                swq.Web.Selected(ddlState, Request.QueryString["StateID"]);

                if (Request.QueryString["StartDate"] != null)
                {
                    tbxStartDate.Text = Request.QueryString["StartDate"];
                }

                if (Request.QueryString["EndDate"] != null)
                {
                    tbxEndDate.Text = Request.QueryString["EndDate"];
                }

                Bind();
            }
        }

        private void Bind()
        {
            // Shows 20 rows per page. The 1-based page query value becomes the 0-based index, and
            // a missing value means the first page.
            VirtualRecord vr = new VirtualRecord();
            vr.PageSize = 20;
            vr.CurrentPageIndex = int.Parse(Request.QueryString["page"] ?? "1") - 1;
            vr.AllShow = false;

            // School comes from the list and state and order from their selections, while teacher,
            // class, course, class type and dates come straight from the query string; a missing
            // ClassType becomes -1.
            GridView1.DataSource = db.Class.GetClass(vr, swq.Tools.GetInt(ddlSchool.SelectedValue), swq.Tools.GetInt(Request.QueryString["TeacherID"]), swq.Tools.GetInt(Request.QueryString["ClassID"]), Request.QueryString["ClassName"], swq.Tools.GetInt(Request.QueryString["CourseTypeID"]), swq.Tools.GetInt(Request.QueryString["CourseID"]), swq.Tools.GetInt(Request.QueryString["ClassType"] ?? "-1"), Request.QueryString["StartDate"], Request.QueryString["EndDate"], int.Parse(ddlState.SelectedValue), int.Parse(ddlOrderMode.SelectedValue));
            GridView1.DataBind();
            litPagerButton.Text = Pager.PagerButton(vr);
        }

        private void ValidatePurview()
        {
            // The form value under postEventSourceID names the control that raised the postback;
            // any name containing lbnDelete also requires the class-delete permission.
            if (!string.IsNullOrEmpty(Request.Form[postEventSourceID]))
            {
                string target = Request.Form[postEventSourceID];
                if (target.IndexOf("lbnDelete") != -1)
                {
                    CallPurview(Purviews.教务_教务_班级删除);
                }
            }
        }

        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows get hover handlers; they save the row's class, swap in mousebg, and
            // restore the saved class when the pointer leaves.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onmouseover", "currentClass = this.className; this.className='mousebg';");
                e.Row.Attributes.Add("onmouseout", "this.className = currentClass;");
            }
        }

        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters u = new UrlParameters();
            if (ddlSchool.SelectedItem != null)
            {
                u.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            u.Add("ClassName", tbxClassName.Text);
            u.Add("ClassID", tbxClassID.Text);
            if (ddlCourseType.SelectedItem != null)
            {
                u.Add("CourseTypeID", ddlCourseType.SelectedItem.Value);
            }
            if (ddlCourse.SelectedItem != null)
            {
                u.Add("CourseID", ddlCourse.SelectedItem.Value);
            }
            // TeacherID is left out when value 0 is selected, so Bind gets no teacher from the
            // query.
            if (ddlTeacher.SelectedValue != "0")
            {
                u.Add("TeacherID", ddlTeacher.SelectedValue);
            }
            u.Add("ClassType", ddlClassType.SelectedValue);
            u.Add("StartDate", tbxStartDate.Text);
            u.Add("EndDate", tbxEndDate.Text);
            if (ddlState.SelectedItem != null)
            {
                u.Add("StateID", ddlState.SelectedItem.Value);
            }
            if (ddlOrderMode.SelectedItem != null)
            {
                u.Add("OrderMode", ddlOrderMode.SelectedItem.Value);
            }
            u.Go();
        }

        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Value 0 lists every course. Otherwise the filter text gets the type as an integer
            // from GetInt, so only a number goes into CourseTypeID=n.
            if (ddlCourseType.SelectedValue == "0")
            {
                ddlCourse.DataSource = swq.Cache.FillSchoolCourses(UserInfo, "", " ");
            }
            else
            {
                ddlCourse.DataSource = swq.Cache.FillSchoolCourses(UserInfo, "CourseTypeID=" + swq.Tools.GetInt(ddlCourseType.SelectedValue), " ");
            }
            ddlCourse.DataBind();
        }

        protected void ddlOrderMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Expiring at DateTime.MaxValue keeps the order cookie indefinitely; Bind runs at once
            // so the new order shows without another search.
            Response.Cookies["ClassList_Order"].Value = ddlOrderMode.SelectedValue;
            Response.Cookies["ClassList_Order"].Expires = DateTime.MaxValue;

            Bind();
        }
    }
}
