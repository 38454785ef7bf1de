/*
 * Lists the current user's classes with search filters on the mobile teacher pages. The filters
 * travel through the query string: btnSelect_Click writes them with UrlParameters and
 * Parameters.Go. The next first load copies them back into the controls, and Bind passes them to
 * db.Class.GetClass. Sort order and state are also kept in cookies that the first load applies.
 * Changing the sort order rebinds straight away without going through the query string.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using VELLEREN;
using static VELLEREN.swq;
namespace VELLEREN.Mobile.Teacher
{
    public partial class ClassList : m.autoUserInfo
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CallPurviewGroup(PurviewGroup.老师工作台权限);
            CallPurview(Purviews.教师_教师_查看我的班级);
            // The calendar script and onfocus handlers are added on every request, so the date
            // boxes keep their popup after postbacks.
            JScript.wpCalendar();
            tbxStartDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            tbxEndDate.Attributes.Add("onfocus", "javascript:return showCalendar(this);");
            col_Header1.SelectedModule = VELLEREN.Mobile.User_Col.Module.laoshi;
            if (!IsPostBack)
            {
                //校区
                ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), " ");
                // Both lists get an extra " " entry from the Fill helpers.
                ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(UserInfo, "", " ");
                ddlSchool.DataBind();
                ddlCourseType.DataBind();
                if (Request.QueryString["ClassID"] != null)
                {
                    tbxClassID.Text = Request.QueryString["ClassID"];
                }
                if (Request.QueryString["ClassName"] != null)
                {
                    tbxClassName.Text = Request.QueryString["ClassName"];
                }
                // The order cookie is applied first and a query OrderMode then overrides it.
                if (Request.Cookies["ClassList_Order"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.Cookies["ClassList_Order"].Value);
                }
                if (Request.QueryString["OrderMode"] != null)
                {
                    swq.Web.Selected(ddlOrderMode, Request.QueryString["OrderMode"]);
                }
                // The state cookie is applied first, but the StateID query value, or 0 when it is
                // empty, is always applied afterwards.
                if (Request.Cookies["ClassList_State"] != null)
                {
                    swq.Web.Selected(ddlState, Request.Cookies["ClassList_State"].Value);
                }
                // The school is taken from the query only when the list is enabled.
                if (ddlSchool.Enabled)
                {
                    #region

                    swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);
                    #endregion
                }
                swq.Web.Selected(ddlCourseType, Request.QueryString["CourseTypeID"]);
                // The handler is called directly so the course list matches the chosen course type
                // before CourseID is selected; swapping these two lines would look for the course
                // in the old list.
                ddlCourseType_SelectedIndexChanged(ddlCourseType, new EventArgs());
                swq.Web.Selected(ddlCourse,Request.QueryString["CourseID"]);
                swq.Web.Selected(ddlClassType, Request.QueryString["ClassType"]);
                if (!string.IsNullOrEmpty(Request.QueryString["StateID"]))
                    swq.Web.Selected(ddlState, Request.QueryString["StateID"]);
                else
                    swq.Web.Selected(ddlState, 0);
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
        /// <summary>
        /// Uses the control values for school, state and order, but reads the other filters
        /// straight from the query string. A missing ClassType becomes "-1".
        /// </summary>
        private void Bind()
        {

            //班级
            VirtualRecord vRecord = new VirtualRecord();
            // Ten classes per page, with paging buttons shown.
            vRecord.PageSize = 10;
            vRecord.AllShow = false;//显示分页按钮
            vRecord.Mobile = true;
            //班级

            repBlock.DataSource = db.Class.GetClass(vRecord, swq.Tools.GetInt(ddlSchool.SelectedValue), UserInfo.UserID, swq.Tools.GetInt(Request.QueryString["ClassID"]), Request.QueryString["ClassName"], swq.Tools.GetInt(Request.QueryString["CourseTypeID"]), swq.Tools.GetInt(Request.QueryString["CourseID"]), swq.Tools.GetInt(Request.QueryString["ClassType"] ?? "-1"), Request.QueryString["StartDate"], Request.QueryString["EndDate"], int.Parse(ddlState.SelectedValue), int.Parse(ddlOrderMode.SelectedValue));
            repBlock.DataBind();
            litPagerButton.Text = Pager.PagerButton(vRecord);
            //班级
        }
        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters Parameters = new UrlParameters();
            if (ddlSchool.SelectedItem != null)
            {
                Parameters.Add("SchoolID", ddlSchool.SelectedItem.Value);
            }
            Parameters.Add("ClassName", tbxClassName.Text);
            Parameters.Add("ClassID", tbxClassID.Text);
            if (ddlCourseType.SelectedItem != null)
            {
                Parameters.Add("CourseTypeID", ddlCourseType.SelectedItem.Value);
            }
            if (ddlCourse.SelectedItem != null)
            {
                Parameters.Add("CourseID", ddlCourse.SelectedItem.Value);
            }
            Parameters.Add("ClassType", ddlClassType.SelectedValue);
            Parameters.Add("StartDate", tbxStartDate.Text);
            Parameters.Add("EndDate", tbxEndDate.Text);
            if (ddlState.SelectedItem != null)
            {
                Parameters.Add("StateID", ddlState.SelectedItem.Value);
            }
            if (ddlOrderMode.SelectedItem != null)
            {
                Parameters.Add("OrderMode", ddlOrderMode.SelectedItem.Value);
            }
            // Only the state is written to a cookie here; the order cookie is written when the
            // sort list changes. DateTime.MaxValue keeps the cookie indefinitely.
            Response.Cookies["ClassList_State"].Value = ddlState.SelectedValue;
            Response.Cookies["ClassList_State"].Expires = DateTime.MaxValue;
            Parameters.Go();
        }
        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // "0" loads every course of the user's schools. Any other value is parsed as an
            // integer before it goes into the CourseTypeID filter text.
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
            // The order is saved and applied at once, while the other filters still come from the
            // current query string.
            Response.Cookies["ClassList_Order"].Value = ddlOrderMode.SelectedValue;
            Response.Cookies["ClassList_Order"].Expires = DateTime.MaxValue;
            Bind();
        }
    }
}
