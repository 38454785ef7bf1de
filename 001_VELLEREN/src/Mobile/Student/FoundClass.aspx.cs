/*
 * Lists classes for a signed-in student, filtered by school, teacher, course type and course.
 * Filter values travel in the query string. On the first load they preselect the dropdowns and the
 * class list is bound once. The Select button rebuilds the URL so the next GET applies the
 * filters. School and course-type postbacks only refill the dependent dropdowns and leave the
 * class list as it was.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Xml.Linq;
using seltevio = VELLEREN.swq; using static VELLEREN.swq;
using VELLEREN.Kernel;
using VELLEREN.Web.UI;

namespace VELLEREN.Mobile.Student
{
    public partial class FoundClass : staticStudentInfo
    {
        /// <summary>
        /// The login path matches the purchase page: a goto request from WeChat goes through
        /// oauth_login.ashx with this page as the return address, and every other request must pass
        /// VLogin.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(Request.QueryString["goto"]))
            {
                this.VLogin();     //验证登录
            }
            else
            {
                if (Request.UserAgent.ToLower().Contains("micromessenger"))
                {
                    QueryString qs = new QueryString(Request.Url.Query);
                    qs.Remove("goto");
                    string geturl = "../mobile/student/foundclass.aspx" + qs.PingQuery();
                    Response.Redirect(seltevio.SystemVirtualPath + "weixin/oauth_login.ashx?geturl=" + HttpContext.Current.Server.UrlEncode(geturl));
                }
                else
                {
                    this.VLogin();     //不是微信，验证登录
                }
            }

            // The header is set on every request. The face control has ViewState off so the base64
            // data URI is not carried in the page's hidden ViewState field.
            labName.Text = StuInfo.StudentName;
            face.Style.Add("background-image", "url('" + this.base64Face() + "');");
            face.EnableViewState = false;
            labSchoolName.Text = seltevio.SchoolName;
            seltevio.JScript.wpCalendar();

            if (!IsPostBack)
            {
                ddlSchool.DataSource = seltevio.Cache.Fill(seltevio.Cache.GetSchool(), " ");
                ddlSchool.DataBind();

                // Without SchoolID in the query, the student's own school is preselected.
                if (string.IsNullOrEmpty(Request.QueryString["SchoolID"]))
                    seltevio.Web.Selected(this.ddlSchool, db.SchoolSource.StudentSchoolID(StuInfo.StudentID));
                else
                    seltevio.Web.Selected(this.ddlSchool, Request.QueryString["SchoolID"]);

                // The teacher and course-type lists are built for whichever school ended up
                // selected, so the school must be chosen first.
                ddlTeacher.DataSource = seltevio.Cache.Fill(db.Users.GetRoleUsers(int.Parse(ddlSchool.SelectedValue), 3),/*1-4,管理员,坐席,教师,教学管理*/" ");
                ddlTeacher.DataBind();

                ddlCourseType.DataSource = seltevio.Cache.FillSchoolCourseType(int.Parse(ddlSchool.SelectedValue), "", " ");
                ddlCourseType.DataBind();
                seltevio.Web.Selected(this.ddlCourseType, Request.QueryString["CourseTypeID"]);

                // The course list exists only after this call, so CourseID can only be preselected
                // afterwards.
                this.ddlCourseType_SelectedIndexChanged(ddlCourseType, new EventArgs());
                seltevio.Web.Selected(this.ddlCourse, Request.QueryString["CourseID"]);
                seltevio.Web.Selected(this.ddlTeacher, Request.QueryString["TeacherID"]);
                Bind();
            }
        }

        /// <summary>
        /// ClearLockClass runs before the class query, so the query reads data after the cleanup.
        /// </summary>
        private void Bind()
        {
            //清除半小时未支付的账单;
            StuBuyManager.ClearLockClass(seltevio.PayMinutes);

            bool isOneClass = seltevio.Data.GetBoolean(this.ViewState["isOneClass"], false);
            DataTable dt = db.Class.GetClass(500, 4, int.Parse(ddlSchool.SelectedValue), int.Parse(ddlTeacher.SelectedValue),
                int.Parse(ddlCourse.SelectedValue), 0/*T.TeacherID*/, 0/*CL.ClassID*/, 1/*是否排序*/);
            repBlock.DataSource = dt;
            repBlock.DataBind();

        }

        /// <summary>
        /// A class counts as full when PlanCount ≤ StuCount. For example, plan 20 with 20 enrolled
        /// disables the join link and relabels it 已招满, while open classes keep the link as
        /// rendered.
        /// </summary>
        protected void repBlock_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            DataRowView dv = (DataRowView)e.Item.DataItem;

            int StuCount = (int)dv["StuCount"];//已招人数
            int PlanCount = (int)dv["PlanCount"];//可招人数

            if (PlanCount > StuCount)
            {
                HyperLink hlkAdd = (HyperLink)e.Item.FindControl("hlkAdd");
            }
            else
            {
                HyperLink hlkAdd = (HyperLink)e.Item.FindControl("hlkAdd");
                hlkAdd.Enabled = false;
                hlkAdd.Text = "已招满";
            }

        }

        protected void repBlock_ItemCommand(object source, RepeaterCommandEventArgs e)
        {
        }

        /// <summary>
        /// Filters are applied by navigation: the selections and the incoming GetUrl go into the
        /// query string, and the reloaded page reselects and rebinds on its first load.
        /// </summary>
        protected void btnSelect_Click(object sender, EventArgs e)
        {
            UrlParameters up = new UrlParameters();
            up.Add("SchoolID", this.ddlSchool.SelectedValue);
            up.Add("TeacherID", ddlTeacher.SelectedValue);
            up.Add("CourseTypeID", ddlCourseType.SelectedValue);
            up.Add("CourseID", ddlCourse.SelectedValue);
            up.Add("GetUrl", Request.QueryString["GetUrl"]);
            up.Go();
        }

        /// <summary>
        /// Teachers and course types depend on the school, and courses on the course type, so they
        /// are refilled in that order.
        /// </summary>
        protected void ddlSchool_SelectedIndexChanged(object sender, EventArgs e)
        {
            ddlTeacher.DataSource = seltevio.Cache.Fill(db.Users.GetRoleUsers(int.Parse(ddlSchool.SelectedValue), 3), " ");
            ddlTeacher.DataBind();
            ddlCourseType.DataSource = seltevio.Cache.FillSchoolCourseType(int.Parse(ddlSchool.SelectedValue), "", " ");
            ddlCourseType.DataBind();
            CourseBind();
        }

        protected void ddlCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            CourseBind();
        }

        private void CourseBind()
        {
            // The value "0" lists every course of the school. Any other value is parsed to int and
            // used as a CourseTypeID filter, so a non-numeric value throws.
            if (ddlCourseType.SelectedValue == "0")
            {
                ddlCourse.DataSource = seltevio.Cache.FillSchoolCourses(int.Parse(ddlSchool.SelectedValue),
                    "", " ");
            }
            else
            {
                ddlCourse.DataSource = seltevio.Cache.FillSchoolCourses(int.Parse(ddlSchool.SelectedValue),
                   "CourseTypeID=" + int.Parse(ddlCourseType.SelectedValue), " ");
            }
            ddlCourse.DataBind();
        }
    }
}
