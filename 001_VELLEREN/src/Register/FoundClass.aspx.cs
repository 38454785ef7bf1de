/*
 * Shows a school's classes in a repeater so one can be picked, after checking the caller's
 * permissions. On the first request it fills the school, teacher, course-type and course lists,
 * sets each filter from the query string, stores in view state the classes a given student already
 * belongs to, and binds the results. The search button does not filter in place: it writes the
 * filters into a query string and passes it to QueryString.Go, and Page_Load reads these same keys
 * on a non-postback request. While binding, each row's add link can be disabled when the class is
 * full, already selected or already joined.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Caching;
using static VELLEREN.swq;

namespace VELLEREN.Register
{
	public partial class FoundClass : autoUserInfo
	{
		/// <summary>
		/// The permission checks run on every request, postbacks included, before any list is
		/// filled.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			CallPurviewGroup(PurviewGroup.咨询报名权限);
			CallPurview(VELLEREN.Purviews.客服_前台文员_开班信息查询);

			JScript.wpCalendar();

			if (!IsPostBack)
			{
				ddlSchool.DataSource = swq.Cache.Fill(swq.Cache.GetSchool(), "所有校区");
				ddlSchool.DataBind();
				// The school is set from the query string only when the list is enabled, and the
				// teacher and course-type lists below are filled for whichever school ends up
				// selected.
				if (ddlSchool.Enabled) swq.Web.Selected(ddlSchool, Request.QueryString["SchoolID"]);

				ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(Int32.Parse(ddlSchool.SelectedValue), "", " ");
				ddlTeacher.DataBind();

				ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(Int32.Parse(ddlSchool.SelectedValue), "", " ");
				ddlCourseType.DataBind();
				// The student's current classes are read once and kept in view state so that
				// repBlock_ItemDataBound can mark them.
				if (!String.IsNullOrEmpty(Request.QueryString["StudentID"]))
				{
					StringID stuclassid = new StringID();
					DataTable dt = db.StuClass.GetClasses(int.Parse(Request.QueryString["StudentID"]));
					foreach (DataRow dr in dt.Rows)
					{
						stuclassid.Items.Add(( int )dr["ClassID"]);
					}
					ViewState["stuclassid"] = stuclassid;
				}

				// The course type is set first and its change handler is called directly, so
				// ddlCourse already holds that type's courses when CourseID is selected in it.
				swq.Web.Selected(ddlCourseType, Request.QueryString["CourseTypeID"]);
				ddlCourseType_SelectedIndexChanged(ddlCourseType, new EventArgs());
				swq.Web.Selected(ddlCourse, Request.QueryString["CourseID"]);
				swq.Web.Selected(ddlTeacher, Request.QueryString["TeacherID"]);
				swq.Web.Selected(ddlClassType, Request.QueryString["ClassType"]);
				swq.Web.Selected(ddlClassState, Request.QueryString["ClassState"]);
				tbxClassID.Text = Request.QueryString["ClassID"];
				tbxClassName.Text = Request.QueryString["ClassName"];

                Bind();
			}
		}

		/// <summary>
		/// Calls ClearLockClass with swq.PayMinutes before each query, then uses exactly one
		/// lookup: a class ID wins over a class name, and only when both boxes are blank are the
		/// dropdown filters used.
		/// </summary>
		private void Bind()
		{
			//清理锁定
			VELLEREN.Kernel.StuBuyManager.ClearLockClass(swq.PayMinutes);

			bool isOneClass = Data.GetBoolean(this.ViewState["isOneClass"], false);
			DataTable dtClasses = null;
			if (tbxClassID.Text.Trim().Length > 0)
			{
				dtClasses = db.Class.GetClass(swq.Tools.GetInt(tbxClassID.Text), int.Parse(ddlSchool.SelectedValue));
			}
			else if (tbxClassName.Text.Trim().Length > 0)
			{
				dtClasses = db.Class.GetClass(tbxClassName.Text.Trim(), int.Parse(ddlSchool.SelectedValue));
			}
			else
			{
				dtClasses = db.Class.GetClass(600, int.Parse(ddlClassState.SelectedValue), int.Parse(ddlSchool.SelectedValue), int.Parse(ddlTeacher.SelectedValue), int.Parse(ddlCourse.SelectedValue), int.Parse(ddlClassType.SelectedValue), -1, -1);
			}

			repBlock.DataSource = dtClasses;
			repBlock.DataBind();
		}

		/// <summary>
		/// Each row's add link starts enabled, and three separate checks can disable it with their
		/// own label. A later match overwrites an earlier label, so a class that is both full and
		/// already joined shows 已报班. A class counts as full when PlanCount is not above StuCount:
		/// with 20 planned and 20 students the link is disabled. The selects list is parsed again
		/// for every row.
		/// </summary>
		protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			DataRowView drv = (DataRowView)e.Item.DataItem;
			int stuCount = ( int )drv["StuCount"];
			int planCount = ( int )drv["PlanCount"];
			int classId = ( int )drv["ClassID"];
			if (planCount > stuCount)
			{
			}
			else
			{
				HyperLink hlkAdd = ( HyperLink )e.Item.FindControl("hlkAdd");
				hlkAdd.CssClass = "btn btn-danger";
				hlkAdd.Enabled = false;
				hlkAdd.Text = "已招满";
			}
			if (!String.IsNullOrEmpty(Request.QueryString["selects"]))
			{
				StringID selects = new StringID(Request.QueryString["selects"]);
				if (selects.Items.Contains(classId))
				{
					HyperLink hlkAdd = ( HyperLink )e.Item.FindControl("hlkAdd");
					hlkAdd.CssClass = "btn btn-danger";
					hlkAdd.Enabled = false;
					hlkAdd.Text = "已选择";
				}
			}
			if (this.ViewState["stuclassid"] != null)
			{
				StringID stuclassid = ( StringID )this.ViewState["stuclassid"];
				if (stuclassid.Items.Contains(classId))
				{
					HyperLink hlkAdd = ( HyperLink )e.Item.FindControl("hlkAdd");
					hlkAdd.CssClass = "btn btn-danger";
					hlkAdd.Enabled = false;
					hlkAdd.Text = "已报班";
				}
			}
		}

		protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
		{
		}

		/// <summary>
		/// Copies the current query, adds every filter value plus GetUrl, and hands the result to
		/// Go, so the filters reach Bind through the query string and not through this postback.
		/// </summary>
		protected void btnSelect_Click(object sender, System.EventArgs e)
		{
			QueryString qs = new QueryString(Request.Url.Query);
			qs.Add("SchoolID", ddlSchool.SelectedValue);
			qs.Add("ClassID", tbxClassID.Text);
			qs.Add("ClassName", tbxClassName.Text);
			qs.Add("TeacherID", ddlTeacher.SelectedValue);
			qs.Add("CourseTypeID", ddlCourseType.SelectedValue);
			qs.Add("CourseID", ddlCourse.SelectedValue);
			qs.Add("ClassType", ddlClassType.SelectedValue);
			qs.Add("ClassState", ddlClassState.SelectedValue);
			qs.Add("GetUrl", Request.QueryString["GetUrl"]);

			qs.Go();
		}

		/// <summary>
		/// Refills the teacher and course-type lists for the new school and then the courses, so no
		/// dependent list keeps another school's entries. The repeater is not rebound here.
		/// </summary>
		protected void ddlSchool_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ddlTeacher.DataSource = swq.Cache.FillSchoolUsers(Int32.Parse(ddlSchool.SelectedValue), "", " ");
			ddlTeacher.DataBind();
			ddlCourseType.DataSource = swq.Cache.FillSchoolCourseType(Int32.Parse(ddlSchool.SelectedValue), "", " ");
			ddlCourseType.DataBind();
			CourseBind();
		}

		protected void ddlCourseType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			CourseBind();
		}

		/// <summary>
		/// Course type "0" lists all of the school's courses. Any other value becomes a filter
		/// string: type 5 gives "CourseTypeID=5". The value is parsed to int before it is joined,
		/// so a non-numeric value throws instead of reaching the filter.
		/// </summary>
		private void CourseBind()
		{
			if (ddlCourseType.SelectedValue == "0")
			{
				ddlCourse.DataSource = swq.Cache.FillSchoolCourses(Int32.Parse(ddlSchool.SelectedValue), "", " ");
			}
			else
			{
				ddlCourse.DataSource = swq.Cache.FillSchoolCourses(Int32.Parse(ddlSchool.SelectedValue), "CourseTypeID=" + Int32.Parse(ddlCourseType.SelectedValue), " ");
			}
			ddlCourse.DataBind();
		}
	}
}
